// Part of the Unity engine stand-in: small enums and value types (keys, touches, texture settings, layers).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public enum TextureWrapMode { Repeat, Clamp }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public struct LayerMask
	{
		// The engine's built-in layers; other names get the user layers from 8 up, in order of first request.
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};

		public static int NameToLayer(string layerName)
		{
			lock (layers)
			{
				if (!layers.TryGetValue(layerName, out int layer))
					layers[layerName] = layer = 8 + layers.Count - 5;
				return layer;
			}
		}
	}
}
