// Stand-in for NGUI's widgets and panel (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture,
// UILabel, UIPanel): they keep their texts, sprite names, textures, sizes and colors and do no
// rendering.
using UnityEngine;

[StandIn]
public abstract class UIRect : MonoBehaviour
{
}

[StandIn]
public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// The corners in world space, bottom-left, top-left, top-right, bottom-right; the widget is
	/// centred on its transform.
	/// </summary>
	public Vector3[] worldCorners
	{
		get
		{
			float x = width * 0.5f, y = height * 0.5f;
			Transform t = transform;
			return new Vector3[] {
				t.TransformPoint(new Vector3(-x, -y, 0f)),
				t.TransformPoint(new Vector3(-x, y, 0f)),
				t.TransformPoint(new Vector3(x, y, 0f)),
				t.TransformPoint(new Vector3(x, -y, 0f))
			};
		}
	}

	public virtual void MakePixelPerfect()
	{
	}
}

[StandIn]
public class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	public Flip flip = Flip.Nothing;
}

[StandIn]
public class UISprite : UIBasicSprite
{
	public string spriteName;
}

[StandIn]
public class UITexture : UIBasicSprite
{
	/// <summary>Kept with the object (a clone keeps it) but never filled with a blank: empty until
	/// the game sets one.</summary>
	[SerializeField, HideInInspector] Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	/// <summary>Takes the texture's own size.</summary>
	public override void MakePixelPerfect()
	{
		if (mainTexture == null) return;
		width = mainTexture.width;
		height = mainTexture.height;
	}
}

[StandIn]
public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}

[StandIn]
public class UIPanel : UIRect
{
	public Vector2 clipOffset;
	public float width = Screen.width;
	public float height = Screen.height;
	[SerializeField] float mAlpha = 1f;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// Whether the widget's corners overlap the panel's view: a width x height area centred on the
	/// panel's transform, moved by clipOffset.
	/// </summary>
	public bool IsVisible(UIWidget w)
	{
		if (w == null || !w.gameObject.activeInHierarchy) return false;
		Vector3 a = transform.TransformPoint(new Vector3(clipOffset.x - width * 0.5f, clipOffset.y - height * 0.5f, 0f));
		Vector3 b = transform.TransformPoint(new Vector3(clipOffset.x + width * 0.5f, clipOffset.y + height * 0.5f, 0f));
		Vector3[] c = w.worldCorners;
		return c[2].x >= Mathf.Min(a.x, b.x) && c[0].x <= Mathf.Max(a.x, b.x)
			&& c[2].y >= Mathf.Min(a.y, b.y) && c[0].y <= Mathf.Max(a.y, b.y);
	}

	/// <summary>Nothing is drawn, so there is no geometry to rebuild.</summary>
	public void Invalidate(bool includeChildren)
	{
	}

	public void Refresh()
	{
	}
}
