// Part of the Unity engine stand-in: the transform hierarchy (parent, children, local and world
// position, rotation and scale), with real math.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		[NonSerialized] internal Vector3 m_LocalPosition;
		[NonSerialized] internal Quaternion m_LocalRotation = Quaternion.identity;
		[NonSerialized] internal Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => TransformPoint(Vector3.zero);
			set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
			set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
		}

		public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? inParent : m_Parent.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(Vector3 translation) => position += rotation * translation;

		/// <summary>Turns about the object's own axes.</summary>
		public void Rotate(Vector3 eulerAngles) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);

		public Transform parent { get => m_Parent; set => SetParent(value, true); }

		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			if (parent == null) parent = null;
			if (ReferenceEquals(parent, m_Parent)) return;
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			Link(parent);
			if (worldPositionStays)
			{
				position = p;
				rotation = r;
				m_LocalScale = parent == null ? s : new Vector3(Div(s.x, parent.lossyScale.x), Div(s.y, parent.lossyScale.y), Div(s.z, parent.lossyScale.z));
			}
			Scene.SyncTree(gameObject);
		}

		/// <summary>Moves under a new parent keeping the local values, with no messages.</summary>
		internal void Link(Transform parent)
		{
			m_Parent?.children.Remove(this);
			m_Parent = parent;
			parent?.children.Add(this);
		}

		public Transform root => m_Parent == null ? this : m_Parent.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public void DetachChildren()
		{
			foreach (Transform child in children.ToArray()) child.SetParent(null, true);
		}

		/// <summary>The child at that path ("a/b", ".." goes up); a missing one is made as a blank
		/// placeholder child, as the scene would have held it.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				if (part == "..") { t = t.m_Parent ?? t; continue; }
				Transform next = t.children.Find(c => c.gameObject.name == part && !c.gameObject.destroyed);
				// Unity's Find returns null for a missing child; this stub makes one instead, so a
				// path that matches nothing still gives a transform, and a later call with the
				// same path finds that placeholder again.
				if (next == null)
				{
					var blank = new GameObject(part, t.gameObject.asset, true);
					blank.transform.Link(t);
					next = blank.transform;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) => Find(name);

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
