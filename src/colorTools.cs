/*
 * RGB2HSL finds hue, saturation and lightness from the largest and smallest channel; hue and
 * saturation each call it and return one of its outputs.
 */
using UnityEngine;

// Colour-space helpers of the colour pick-up: hue, saturation and lightness, each 0..1.
public static class colorTools
{
    public static void RGB2HSL(Color c, out float h, out float s, out float l)
    {
        float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b)), min = Mathf.Min(c.r, Mathf.Min(c.g, c.b)), d = max - min;
        l = (max + min) / 2;
        s = d == 0 ? 0 : d / (1 - Mathf.Abs(2 * l - 1));
        // Grey gives hue 0; otherwise hue follows the largest channel, e.g. pure green (0,1,0)
        // gives d = 1 and ((0 - 0) / 1 + 2) / 6 = 1/3.
        if (d == 0) h = 0;
        else if (max == c.r) h = Mathf.Repeat((c.g - c.b) / d, 6) / 6;
        else if (max == c.g) h = ((c.b - c.r) / d + 2) / 6;
        else h = ((c.r - c.g) / d + 4) / 6;
    }

    public static float hue(Color c) { float h, s, l; RGB2HSL(c, out h, out s, out l); return h; }
    public static float saturation(Color c) { float h, s, l; RGB2HSL(c, out h, out s, out l); return s; }
}
