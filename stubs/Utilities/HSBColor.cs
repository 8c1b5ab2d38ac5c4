// Replacement for the community utility HSBColor: a colour as hue, saturation and brightness
// (each 0..1), converted to and from Color.
using System;
using UnityEngine;

public struct HSBColor {
	public float h, s, b, a;

	public HSBColor(float h, float s, float b, float a = 1) {
		this.h = h; this.s = s; this.b = b; this.a = a;
	}

	public static HSBColor FromColor(Color color) {
		float max = Math.Max(color.r, Math.Max(color.g, color.b));
		float min = Math.Min(color.r, Math.Min(color.g, color.b));
		float d = max - min, hue = 0;
		if (d > 0) {
			if (max == color.r) hue = (color.g - color.b) / d;
			else if (max == color.g) hue = 2 + (color.b - color.r) / d;
			else hue = 4 + (color.r - color.g) / d;
			hue /= 6;
			if (hue < 0) hue += 1;
		}
		return new HSBColor(hue, max > 0 ? d / max : 0, max, color.a);
	}

	public static Color ToColor(HSBColor c) {
		float s = Mathf.Clamp01(c.s), v = Mathf.Clamp01(c.b);
		float h = (c.h - (float)Math.Floor(c.h)) * 6;
		int i = (int)Math.Floor(h) % 6;
		float f = h - (float)Math.Floor(h);
		float p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
		switch (i) {
		case 0: return new Color(v, t, p, c.a);
		case 1: return new Color(q, v, p, c.a);
		case 2: return new Color(p, v, t, c.a);
		case 3: return new Color(p, q, v, c.a);
		case 4: return new Color(t, p, v, c.a);
		default: return new Color(v, p, q, c.a);
		}
	}
}
