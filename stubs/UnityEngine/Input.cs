// Part of the Unity engine stand-in: input. There is no device: nothing is pressed or touched
// unless a caller sets it with the stand-in's setters (Set...); a key or button "down" lasts
// until the end of the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static Touch[] touchList = new Touch[0];
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<int> buttonsDown = new HashSet<int>();

		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches => (Touch[])touchList.Clone();
		public static int touchCount => touchList.Length;
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);

		/// <summary>Stand-in: the touches from now on (none by default).</summary>
		public static void SetTouches(params Touch[] touches) => touchList = touches ?? new Touch[0];
		/// <summary>Stand-in: GetKeyDown(key) is true until the end of the next frame.</summary>
		public static void SetKeyDown(KeyCode key) => keysDown.Add(key);
		/// <summary>Stand-in: GetMouseButtonDown(button) is true until the end of the next frame.</summary>
		public static void SetMouseButtonDown(int button) => buttonsDown.Add(button);

		internal static void EndFrame()
		{
			keysDown.Clear();
			buttonsDown.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			touchList = new Touch[0];
			mousePosition = Vector3.zero;
		}
	}
}
