// Part of the Unity engine stand-in: components (what hangs on a game object) and behaviours
// (components that can be switched on and off).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public string tag { get => go.tag; set => go.tag = value; }

		internal override string GetName() => go?.name;
		internal override void SetName(string value) { go.name = value; }

		/// <summary>
		/// These lookups go through the game object's own, so on a blank placeholder object a
		/// missing component is added and returned rather than null, unlike Unity, which returns
		/// null.
		/// </summary>
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public Component GetComponent(string type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

		public void SendMessage(string methodName) => go.SendMessage(methodName);
		public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName) => go.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(methodName, parameter, options);

		// The engine's old shortcut properties.
		public Camera camera => go.camera;
		public Renderer renderer => go.renderer;
		public Collider collider => go.collider;
		public Collider2D collider2D => go.collider2D;
		public AudioSource audio => go.audio;
		public ParticleSystem particleSystem => go.particleSystem;
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour b) b.Sync();
			}
		}
	}
}
