// Stand-in for the HSBColor helper script: a colour as hue, saturation, brightness and alpha (all 0..1),
// converted to and from UnityEngine.Color.
using UnityEngine;

public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float h, float s, float b, float a)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	public HSBColor(Color col)
	{
		float max = Mathf.Max(col.r, Mathf.Max(col.g, col.b));
		float min = Mathf.Min(col.r, Mathf.Min(col.g, col.b));
		float delta = max - min;
		float hue = 0f;
		if (delta > 0f)
		{
			if (max == col.r)
			{
				hue = (col.g - col.b) / delta;
				if (hue < 0f)
				{
					hue += 6f;
				}
			}
			else if (max == col.g)
			{
				hue = (col.b - col.r) / delta + 2f;
			}
			else
			{
				hue = (col.r - col.g) / delta + 4f;
			}
		}
		h = hue / 6f;
		s = max > 0f ? delta / max : 0f;
		b = max;
		a = col.a;
	}

	public Color ToColor()
	{
		float hue = (h - (float)System.Math.Floor(h)) * 6f;
		int sector = (int)hue;
		float f = hue - sector;
		float p = b * (1f - s);
		float q = b * (1f - s * f);
		float t = b * (1f - s * (1f - f));
		switch (sector)
		{
			case 0: return new Color(b, t, p, a);
			case 1: return new Color(q, b, p, a);
			case 2: return new Color(p, b, t, a);
			case 3: return new Color(p, q, b, a);
			case 4: return new Color(t, p, b, a);
			default: return new Color(b, p, q, a);
		}
	}
}
