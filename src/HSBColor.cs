using System;
using UnityEngine;

/// <summary>
/// Hue, saturation, brightness and alpha, each meant to be in 0..1. Hue is a fraction of the full
/// circle, not degrees.
/// </summary>
[Serializable]
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor( float h, float s, float b, float a )
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	public HSBColor( float h, float s, float b )
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = 1f;
	}

	public HSBColor( Color col )
	{
		HSBColor hsbColor = HSBColor.FromColor( col );
		this.h = hsbColor.h;
		this.s = hsbColor.s;
		this.b = hsbColor.b;
		this.a = hsbColor.a;
	}

	public static HSBColor FromColor( Color color )
	{
		// Alpha passes through unchanged. Black (max 0) returns with hue and saturation left at 0.
		HSBColor result = new HSBColor( 0f, 0f, 0f, color.a );

		float r = color.r;
		float g = color.g;
		float blue = color.b;

		float max = Mathf.Max( r, Mathf.Max( g, blue ) );

		if (max <= 0f)
		{
			return result;
		}

		float min = Mathf.Min( r, Mathf.Min( g, blue ) );
		float dif = max - min;

		if (max > min)
		{
			if (g == max)
			{
				// For yellow (1,1,0), green is max, so h = (0-1)/1*60+120 = 60 degrees, which is
				// stored as 60/360 ≈ 0.167.
				result.h = (blue - r) / dif * 60f + 120f;
			}
			else if (blue == max)
			{
				result.h = (r - g) / dif * 60f + 240f;
			}
			else if (blue > g)
			{
				// When red is max and blue is above green, the raw angle is negative, and adding
				// 360 brings it into range.
				result.h = (g - blue) / dif * 60f + 360f;
			}
			else
			{
				result.h = (g - blue) / dif * 60f;
			}
			if (result.h < 0f)
			{
				result.h = result.h + 360f;
			}
		}
		else
		{
			result.h = 0f;
		}

		result.h *= 1f / 360f;
		result.s = dif / max;
		result.b = max;

		return result;
	}

	public static Color ToColor( HSBColor hsbColor )
	{
		float r = hsbColor.b;
		float g = hsbColor.b;
		float b = hsbColor.b;
		// Zero saturation means gray, so every channel stays equal to brightness.
		if (hsbColor.s != 0)
		{
			float max = hsbColor.b;
			float dif = hsbColor.b * hsbColor.s;
			float min = hsbColor.b - dif;

			// A hue above 1 falls outside every sector and yields black.
			float h = hsbColor.h * 360f;

			if (h < 60f)
			{
				r = max;
				g = h * dif / 60f + min;
				b = min;
			}
			else if (h < 120f)
			{
				r = -(h - 120f) * dif / 60f + min;
				g = max;
				b = min;
			}
			else if (h < 180f)
			{
				r = min;
				g = max;
				b = (h - 120f) * dif / 60f + min;
			}
			else if (h < 240f)
			{
				r = min;
				g = -(h - 240f) * dif / 60f + min;
				b = max;
			}
			else if (h < 300f)
			{
				r = (h - 240f) * dif / 60f + min;
				g = min;
				b = max;
			}
			else if (h <= 360f)
			{
				r = max;
				g = min;
				b = -(h - 360f) * dif / 60f + min;
			}
			else
			{
				r = 0;
				g = 0;
				b = 0;
			}
		}

		return new Color( Mathf.Clamp01( r ), Mathf.Clamp01( g ), Mathf.Clamp01( b ), hsbColor.a );
	}

	public Color ToColor()
	{
		return HSBColor.ToColor( this );
	}

	public override string ToString()
	{
		return "H:" + this.h + " S:" + this.s + " B:" + this.b;
	}

	/// <summary>
	/// Hue and saturation of a black or gray end are undefined, so the other end's values are taken
	/// instead of blended.
	/// </summary>
	public static HSBColor Lerp(HSBColor a, HSBColor b, float t)
	{
		float h, s;

		//check special case were a or b is gray -> color is then only dependent on the other, if both is gray or black, the hue is undefined, and is therefore assumed to be zero
		if (a.b == 0)
		{
			//If a is black, the result is determined by b only
			h = b.h;
			s = b.s;
		}
		else if (b.b == 0)
		{
			//if b is black, the result is determined by a only
			h = a.h;
			s = a.s;
		}
		else
		{
			//if the saturation is zero -> the hue is undefined
			if (a.s == 0)
				h = b.h;
			else if (b.s == 0)
				h = a.h;
			else
			{
				//calculate hue. This is an angle, so we need to do angular interpolation
				// take the shortest route around the circle

				float angle = Mathf.LerpAngle(a.h * 360, b.h * 360, t);
				// LerpAngle can return values outside 0..360, so wrap back before converting to a
				// fraction.
				while (angle < 0f)
					angle += 360f;
				while (angle > 360f)
					angle -= 360f;
				h = angle / 360f;
			}

			//interpolate saturation linearly
			s = Mathf.Lerp(a.s, b.s, t);
		}

		//interpolated brightness and transparancy are interpolated linearly
		return new HSBColor(h, s, Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
	}
}
