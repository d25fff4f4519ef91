// Part of the Unity engine stand-in: cameras. Nothing is rendered; the orthographic conversions
// between screen, viewport and world are real (position, rotation, orthographicSize, Screen size).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> all = new List<Camera>();

		public Camera() { all.Add(this); }

		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public RenderTexture targetTexture { get; set; }
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect => (float)pixelWidth / pixelHeight;

		/// <summary>The enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				all.RemoveAll(c => c.destroyed);
				foreach (Camera c in all)
					if (c.go != null && !c.go.asset && c.enabled && c.go.tag == "MainCamera" && c.go.activeInHierarchy) return c;
				return null;
			}
		}

		public void Render() { }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var local = new Vector3((v.x * 2f - 1f) * orthographicSize * aspect, (v.y * 2f - 1f) * orthographicSize, v.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			return new Vector3((local.x / (orthographicSize * aspect) + 1f) / 2f, (local.y / orthographicSize + 1f) / 2f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 v = WorldToViewportPoint(w);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		/// <summary>From the near plane, along the camera's forward axis.</summary>
		public Ray ScreenPointToRay(Vector3 p) =>
			new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.rotation * new Vector3(0f, 0f, 1f));
	}
}
