// Stand-in for NGUI's layout pieces (UIGrid, UITable, UIScrollView, UIDragScrollView, UIAnchor):
// grids and tables place their active children in rows and columns, the scroll view moves its
// panel's transform; no rendering, no pointer input.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[StandIn]
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	/// <summary>Cells per row (or column when vertical); 0 puts them all on one line.</summary>
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>
	/// Puts the active children on cells from the top left: across then down when horizontal,
	/// down then across when vertical. Alphabetic sorting orders them by name first.
	/// </summary>
	public void Reposition()
	{
		IEnumerable<Transform> children = UITable.ActiveChildren(transform);
		if (sorting == Sorting.Alphabetic) children = children.OrderBy(t => t.name, System.StringComparer.Ordinal);
		int i = 0;
		foreach (Transform t in children)
		{
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int cell = maxPerLine > 0 ? i % maxPerLine : i;
			bool across = arrangement == Arrangement.Horizontal;
			float x = (across ? cell : line) * cellWidth;
			float y = -(across ? line : cell) * cellHeight;
			t.localPosition = new Vector3(x, y, t.localPosition.z);
			++i;
		}
	}
}

[StandIn]
public class UITable : UIWidgetContainer
{
	/// <summary>Children per row; 0 puts them all on one row.</summary>
	public int columns;
	public Vector2 padding = Vector2.zero;
	public bool repositionNow;

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>
	/// Lays the active children left to right and rows top to bottom, each taking the size of its
	/// widgets plus the padding on every side; a row is as tall as its tallest child.
	/// </summary>
	public void Reposition()
	{
		float x = 0f, y = 0f, rowHeight = 0f;
		int col = 0;
		foreach (Transform t in ActiveChildren(transform))
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, t);
			t.localPosition = new Vector3(x + padding.x - b.min.x, y - padding.y - b.max.y, t.localPosition.z);
			x += b.size.x + 2f * padding.x;
			rowHeight = Mathf.Max(rowHeight, b.size.y + 2f * padding.y);
			if (columns > 0 && ++col >= columns)
			{
				col = 0;
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
		}
	}

	internal static List<Transform> ActiveChildren(Transform parent)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform t = parent.GetChild(i);
			if (t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}
}

[StandIn]
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	/// <summary>Raised when a pointer drag begins; there is no pointer here.</summary>
	public OnDragNotification onDragStarted;
	public Vector3 currentMomentum = Vector3.zero;
	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// <summary>The content's widget bounds, in the scroll view's own space.</summary>
	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
	}

	/// <summary>
	/// 0 shows the content's left (top) edge at the panel's left (top) edge, 1 its right (bottom)
	/// edge at the panel's; the transform moves and clipOffset moves back, as NGUI does.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		Bounds b = bounds;
		if (b.size.x == 0f && b.size.y == 0f) return;
		float extraX = Mathf.Max(0f, b.size.x - p.width);
		float extraY = Mathf.Max(0f, b.size.y - p.height);
		Vector2 clip = new Vector2(b.min.x + p.width * 0.5f + extraX * x, b.max.y - p.height * 0.5f - extraY * y);
		MoveRelative(new Vector3(p.clipOffset.x - clip.x, p.clipOffset.y - clip.y, 0f));
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
	}

	/// <summary>Moves the content up by delta (a finger moving up).</summary>
	public void Scroll(float delta)
	{
		MoveRelative(new Vector3(0f, delta, 0f));
	}

	/// <summary>Drag handler of a pressed pointer; with no pointer there is nothing to follow.</summary>
	public void Drag()
	{
	}

	/// <summary>Would move the scroll bars to the position; there are none.</summary>
	public void UpdatePosition()
	{
	}
}

[StandIn]
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

/// <summary>Keeps a widget at a screen edge; the screen never changes here, so it only exists.</summary>
[StandIn]
public class UIAnchor : MonoBehaviour
{
}
