/*
 * Converts between Unity's RGB Color and hue-saturation-brightness. FromColor takes brightness as
 * the largest channel and saturation as the channel spread relative to it. ToColor rebuilds RGB
 * from the sixth of the hue wheel that h falls in, so B can change the brightness between the two
 * calls.
 */
using System;
using UnityEngine;

/// <summary>
/// A colour as hue, saturation and brightness (each 0..1) plus alpha. The screens use it to dim
/// a widget: FromColor(c).B(0.3f).ToColor() keeps hue and saturation and sets brightness.
/// </summary>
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

    public static HSBColor FromColor(Color color)
    {
        // Brightness is the largest channel; a zero delta means a grey, whose hue stays 0.
        float max = Math.Max(color.r, Math.Max(color.g, color.b));
        float min = Math.Min(color.r, Math.Min(color.g, color.b));
        float delta = max - min;
        float h = 0f;
        if (delta > 0f)
        {
            if (max == color.r)
            {
                // Hue counts in sixths: -1 to 1 near red, 1 to 3 near green, 3 to 5 near blue;
                // pure green gives 2, then 2/6.
                h = (color.g - color.b) / delta;
            }
            else if (max == color.g)
            {
                h = 2f + (color.b - color.r) / delta;
            }
            else
            {
                h = 4f + (color.r - color.g) / delta;
            }
            h /= 6f;
            if (h < 0f)
            {
                // Magenta (1,0,1) gives -1/6 here, which wraps to 5/6.
                h += 1f;
            }
        }
        // Black has max 0, so saturation is 0 instead of a division by zero.
        float s = max > 0f ? delta / max : 0f;
        return new HSBColor(h, s, max, color.a);
    }

    public Color ToColor()
    {
        if (s <= 0f)
        {
            return new Color(b, b, b, a);
        }
        // Only the fractional part of h counts, so 1.2 acts as 0.2. For hue 0.5, sector is 3 and f
        // is 0; with s 1 and b 1, p is 0 and q is 1, giving cyan (0,1,1).
        float sector = (h - (float)Math.Floor(h)) * 6f;
        int i = (int)Math.Floor(sector);
        float f = sector - i;
        float p = b * (1f - s);
        float q = b * (1f - s * f);
        float t = b * (1f - s * (1f - f));
        switch (i)
        {
            case 0:
                return new Color(b, t, p, a);
            case 1:
                return new Color(q, b, p, a);
            case 2:
                return new Color(p, b, t, a);
            case 3:
                return new Color(p, q, b, a);
            case 4:
                return new Color(t, p, b, a);
            // Sector 5, the stretch from magenta back to red.
            default:
                return new Color(b, p, q, a);
        }
    }

    /// <summary>
    /// A copy with the brightness replaced.
    /// </summary>
    public HSBColor B(float brightness)
    {
        return new HSBColor(h, s, brightness, a);
    }
}
