// Part of the Unity engine stand-in: game objects, their components and the blank placeholders
// that stand for what the scenes and prefabs (not here) would hold.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool m_Active = true;
		/// <summary>A blank object made on demand: GetComponent adds what it lacks.</summary>
		[NonSerialized] internal bool placeholder;
		/// <summary>A loaded prefab, not in the scene: gets no messages and is not found.</summary>
		[NonSerialized] internal bool asset;
		/// <summary>Marked DontDestroyOnLoad.</summary>
		[NonSerialized] internal bool keep;
		[NonSerialized] internal bool dying;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false, false) { }

		internal GameObject(string name, bool asset, bool placeholder)
		{
			this.name = name;
			this.asset = asset;
			this.placeholder = placeholder;
			transform = new Transform();
			Attach(transform);
			if (!asset) Scene.objects.Add(this);
		}

		public Transform transform { get; }
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public bool activeSelf => m_Active;
		public bool activeInHierarchy => m_Active && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			Scene.SyncTree(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(string type) => GetComponent(FindType(type));

		public Component GetComponent(Type type)
		{
			Component found = Existing(type);
			// On a placeholder object a missing concrete component is made on demand and returned,
			// unlike Unity, whose GetComponent returns null when the object lacks it; on an
			// ordinary object this stub also returns null.
			if (found == null && placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
				found = AddComponent(type);
			return found;
		}

		Component Existing(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components) if (c is T t && !c.destroyed) list.Add(t);
			foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, list);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(string className)
		{
			Type type = FindType(className);
			if (type == null) { Debug.LogError("Can't add component because class '" + className + "' doesn't exist!"); return null; }
			return AddComponent(type);
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return transform;
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { r.m_Type0, r.m_Type1 })
					if (need != null && !need.IsAbstract && Existing(need) == null) AddComponent(need);
			var c = NewComponent(componentType);
			Attach(c);
			// Null public or SerializeField fields of engine or StandIn types get blank objects
			// here, so a new script's wiring is not null, unlike Unity, where AddComponent makes
			// no such objects.
			Placeholders.Fill(c);
			if (c is MonoBehaviour b && !asset)
			{
				Scene.behaviours.Add(b);
				b.Sync();
			}
			return c;
		}

		/// <summary>A script instance as the engine makes it: by its parameterless constructor; a
		/// script that declares only constructors with parameters gets its base class's one.</summary>
		internal static Component NewComponent(Type type)
		{
			object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			for (Type t = type; ; t = t.BaseType)
			{
				ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null) { ctor.Invoke(c, null); return (Component)c; }
			}
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed) received |= Messages.Call(b, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			var targets = GetComponentsInChildren<MonoBehaviour>();
			bool received = false;
			foreach (MonoBehaviour b in targets) if (!b.destroyed) received |= Messages.Call(b, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// The engine's old shortcut properties.
		public Camera camera => GetComponent<Camera>();
		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public Collider2D collider2D => GetComponent<Collider2D>();
		public AudioSource audio => GetComponent<AudioSource>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

		/// <summary>The active object of that name (a path "a/b" goes down from "a"); when there is
		/// none, a blank placeholder of that name, as the scene would have held.</summary>
		public static GameObject Find(string name)
		{
			name = name.TrimStart('/');
			int slash = name.IndexOf('/');
			if (slash >= 0) return Find(name.Substring(0, slash)).transform.Find(name.Substring(slash + 1)).gameObject;
			GameObject found = null;
			foreach (GameObject go in Scene.objects)
			{
				if (go.name != name || go.destroyed) continue;
				if (go.activeInHierarchy) return go;
				if (go.placeholder && found == null) found = go;
			}
			// With no match, a new blank placeholder of that name enters the scene and is
			// returned, unlike Unity, which returns null; later Finds of the same name get that
			// placeholder back.
			return found ?? new GameObject(name, false, true);
		}

		public static GameObject FindWithTag(string tag)
		{
			// There is no tag table, so a tag that was never defined simply gives null here,
			// unlike Unity, which throws for an undefined tag.
			foreach (GameObject go in Scene.objects)
				if (go.tag == tag && !go.destroyed && go.activeInHierarchy) return go;
			return null;
		}

		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

		/// <summary>A component class by name, as AddComponent("Name") finds scripts.</summary>
		internal static Type FindType(string name)
		{
			lock (typesByName)
			{
				if (typesByName.TryGetValue(name, out Type found)) return found;
				Type byName = null;
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (asm != typeof(Object).Assembly && Array.Find(asm.GetReferencedAssemblies(), a => a.Name == "UnityEngine") == null) continue;
					Type[] types;
					try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
					foreach (Type t in types)
					{
						if (!typeof(Component).IsAssignableFrom(t)) continue;
						if (t.FullName == name) { found = t; break; }
						if (t.Name == name && byName == null) byName = t;
					}
					if (found != null) break;
				}
				return typesByName[name] = found ?? byName;
			}
		}
	}

	/// <summary>Fills a new component's null serialized fields of engine or stand-in types with
	/// blank objects, as a scene's wiring would; the scripts' own types are left alone.</summary>
	static class Placeholders
	{
		static readonly HashSet<Type> filling = new HashSet<Type>();

		internal static void Fill(Component owner)
		{
			Type type = owner.GetType();
			if (filling.Count > 5 || !filling.Add(type)) return;
			try
			{
				for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(HideInInspector), false)) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
						if (f.GetValue(owner) != null) continue;
						object blank = Blank(owner, f.FieldType, f.Name);
						if (blank != null) f.SetValue(owner, blank);
					}
			}
			finally { filling.Remove(type); }
		}

		static bool Fillable(Type t) => typeof(Object).IsAssignableFrom(t) && !t.IsAbstract
			&& (t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(StandInAttribute), false));

		static object Blank(Component owner, Type t, string name)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Fillable(t.GetElementType()) ? Array.CreateInstance(t.GetElementType(), 0) : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Fillable(t.GetGenericArguments()[0]) ? Activator.CreateInstance(t) : null;
			if (!Fillable(t)) return null;
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				var child = new GameObject(name, owner.gameObject.asset, true);
				child.transform.Link(owner.transform);
				if (t == typeof(GameObject)) return child;
				return child.AddComponent(t);
			}
			return Resources.Blank(t, name);
		}
	}
}
