// Stand-in for NGUI's NGUITools and NGUIMath helpers: children added under a parent, objects
// destroyed, widget bounds from the widgets' sizes. No rendering.
using UnityEngine;

public static class NGUITools
{
	/// <summary>A clone of the prefab under parent, at the parent's origin, in its layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = AddChildOriginalPosition(parent, prefab);
		Transform t = go.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		return go;
	}

	/// <summary>A clone of the prefab under parent, keeping the prefab's local placement.</summary>
	public static GameObject AddChildOriginalPosition(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		Transform t = go.transform, p = prefab.transform;
		t.parent = parent.transform;
		t.localPosition = p.localPosition;
		t.localRotation = p.localRotation;
		t.localScale = p.localScale;
		go.layer = parent.layer;
		return go;
	}

	/// <summary>Destroys the object; a game object leaves its parent at once, so a grid laid out
	/// right after no longer counts it.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}
}

public static class NGUIMath
{
	/// <summary>World-space bounds of the enabled widgets under trans (active objects only).</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return Calculate(trans, null);
	}

	/// <summary>The same bounds in relativeTo's local space.</summary>
	internal static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		return Calculate(content, relativeTo);
	}

	static Bounds Calculate(Transform content, Transform relativeTo)
	{
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		if (!Collect(content, relativeTo, ref min, ref max))
			return new Bounds(relativeTo == null ? content.position : relativeTo.InverseTransformPoint(content.position), Vector3.zero);
		return new Bounds((min + max) * 0.5f, max - min);
	}

	static bool Collect(Transform t, Transform relativeTo, ref Vector3 min, ref Vector3 max)
	{
		if (!t.gameObject.activeSelf) return false;
		bool any = false;
		foreach (UIWidget w in t.GetComponents<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 c in w.worldCorners)
			{
				Vector3 p = relativeTo == null ? c : relativeTo.InverseTransformPoint(c);
				min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
				max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				any = true;
			}
		}
		for (int i = 0; i < t.childCount; ++i)
			any |= Collect(t.GetChild(i), relativeTo, ref min, ref max);
		return any;
	}
}
