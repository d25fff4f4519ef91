// Stand-in for NGUI's controls (UIWidgetContainer, UIButtonColor, UIButton, UIToggle, UIInput,
// UIProgressBar, UISlider): they keep their values and run their EventDelegate lists; a click is
// the "OnClick" message (SendMessage). No rendering.
using System.Collections.Generic;
using UnityEngine;

[StandIn]
public class UIWidgetContainer : MonoBehaviour
{
}

[StandIn]
public class UIButtonColor : UIWidgetContainer
{
	public Color defaultColor = Color.white;
	public Color hover;
	public Color pressed;
	public Color disabledColor;
}

[StandIn]
public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string pressedSprite;
	[SerializeField] string mNormalSprite;

	/// <summary>The sprite shown at rest: set on the button's UISprite.</summary>
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null) sprite.spriteName = value;
		}
	}

	public void Visible(bool b)
	{
		gameObject.SetActive(b);
	}

	void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}

[StandIn]
public class UIToggle : UIWidgetContainer
{
	static List<UIToggle> all = new List<UIToggle>();

	/// <summary>The toggle whose onChange list is running.</summary>
	public static UIToggle current;

	/// <summary>Toggles sharing a non-zero group act as radio buttons.</summary>
	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			if (value && group != 0)
			{
				foreach (UIToggle t in all.ToArray())
					if (t != this && t.group == group) t.value = false;
			}
			UIToggle prev = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = prev;
		}
	}

	void Awake() { all.Add(this); }

	void OnDestroy() { all.Remove(this); }

	void OnClick()
	{
		if (enabled) value = group != 0 || !mValue;
	}
}

[StandIn]
public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public bool hideInput;
	public bool isSelected { get; set; }
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (mValue == value) return;
			mValue = value;
			Raise(onChange);
		}
	}

	/// <summary>What pressing return does: runs onSubmit.</summary>
	public void Submit()
	{
		Raise(onSubmit);
	}

	void Raise(List<EventDelegate> list)
	{
		UIInput prev = current;
		current = this;
		EventDelegate.Execute(list);
		current = prev;
	}
}

[StandIn]
public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f;

	/// <summary>Between 0 and 1; a change runs onChange.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			UIProgressBar prev = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = prev;
		}
	}
}

[StandIn]
public class UISlider : UIProgressBar
{
}
