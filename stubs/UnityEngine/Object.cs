// Part of the Unity engine stand-in: the base of every engine object (names, destruction at the
// end of the frame, cloning, the engine's "destroyed equals null" rule) and the attributes the
// scripts and the other stand-ins use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] string m_Name = "";
		[NonSerialized] internal bool destroyed;

		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => m_Name;
		internal virtual void SetName(string value) { m_Name = value; }

		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => (other == null || other is Object) && this == (other as Object);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		/// <summary>Destroyed at the end of the frame (or after <paramref name="t"/> seconds of game time).</summary>
		public static void Destroy(Object obj, float t = 0f) => Scene.QueueDestroy(obj, t);
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => Scene.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (!IsNull(go)) go.transform.root.gameObject.keep = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (GameObject go in Scene.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (go is T g) list.Add(g);
				foreach (Component c in go.components) if (c is T t) list.Add(t);
			}
			return list.ToArray();
		}

		public static Object Instantiate(Object original) => Clone(original, false, default, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, true, position, rotation);

		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is GameObject) && !(original is Component))
			{
				var o = (Object)original.MemberwiseClone();
				o.m_Name = original.name + "(Clone)";
				return o;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			if (place)
			{
				copy.transform.position = position;
				copy.transform.rotation = rotation;
			}
			Scene.AddTree(copy);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name, true, source.placeholder);
			go.tag = source.tag;
			go.layer = source.layer;
			go.m_Active = source.m_Active;
			map[source] = go;
			map[source.transform] = go.transform;
			Transform from = source.transform, to = go.transform;
			to.m_LocalPosition = from.m_LocalPosition;
			to.m_LocalRotation = from.m_LocalRotation;
			to.m_LocalScale = from.m_LocalScale;
			if (parent != null) to.Link(parent);
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				var n = GameObject.NewComponent(c.GetType());
				go.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in from.children.ToArray()) CloneTree(child.gameObject, to, map);
			return go;
		}

		/// <summary>Copies what the engine would serialize: every field of the engine's own types,
		/// public or [SerializeField] fields of the scripts; lists and arrays get their own copy and
		/// references into the cloned hierarchy point at the clones.</summary>
		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (value is Object && map.TryGetValue(value, out object mapped)) return mapped;
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(Remap(item, map));
				return list;
			}
			return value;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	/// <summary>Marks a stand-in class (NGUI, Spine-Unity): null serialized fields of its type get
	/// blank placeholders when a component is added, as the engine's own types do.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public class StandInAttribute : Attribute { }

	/// <summary>AddComponent adds the named components first when the object lacks them.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}
}
