/*
 * Turns hex colour strings into Unity colours, reading two hex digits per channel.
 */
using System;
using UnityEngine;

public static class ColorTool
{
    /// <summary>
    /// "#RRGGBB" 或 "#RRGGBBAA" → Color
    /// </summary>
    public static Color GetColor(string hex)
    {
        string s = hex.TrimStart('#');
        float r = Convert.ToInt32(s.Substring(0, 2), 16) / 255f;
        float g = Convert.ToInt32(s.Substring(2, 2), 16) / 255f;
        float b = Convert.ToInt32(s.Substring(4, 2), 16) / 255f;
        // Alpha is opaque when only six digits follow the '#'. For example, "#FF8000" gives (1,
        // 0.502, 0, 1).
        float a = s.Length >= 8 ? Convert.ToInt32(s.Substring(6, 2), 16) / 255f : 1f;
        return new Color(r, g, b, a);
    }
}
