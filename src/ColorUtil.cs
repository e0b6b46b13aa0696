/*
 * Converts between colors and six-digit RRGGBB hex strings with no '#' and no alpha.
 */
using System.Globalization;
using UnityEngine;

public class ColorUtil
{
    public static string ColorToHex(Color32 color)
    {
        // Each channel becomes two uppercase digits, so (255, 128, 0) gives "FF8000".
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }
    public static Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        // Alpha is always set to opaque, and the Color32 converts implicitly to the returned
        // Color.
        return new Color32(r, g, b, 255);
    }
}
