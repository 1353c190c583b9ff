/*
 * Converts hex color strings to Unity colors, and wraps a value in a rich-text color tag.
 */
namespace Assets.Scripts.Game.UI.Helpers
{
    using System;
    using System.Globalization;

    using UnityEngine;

    public static class UiColorHelper
    {
        public static Color GetColorByHexCode(this string hexCode)
        {
            if (hexCode == null)
            {
                throw new ArgumentNullException("hexCode");
            }

            // TrimStart drops every leading '#', so "#ff8000" parses to 255, 128, 0 with alpha
            // 255.
            var hex = hexCode.TrimStart('#');
            if (hex.Length != 6 && hex.Length != 8)
            {
                throw new FormatException("Color must be RRGGBB or RRGGBBAA: " + hexCode);
            }

            // Characters that are not hex digits make byte.Parse throw a FormatException.
            var r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            var g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            var b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            var a = hex.Length == 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
            return new Color32(r, g, b, a);
        }

        public static string AddHtmlColorCode(this object value, Color color)
        {
            Color32 c = color;
            // The Color is converted to a Color32 first, so Color.red with the value 42 gives
            // "<color=#FF0000FF>42</color>".
            return string.Format("<color=#{0:X2}{1:X2}{2:X2}{3:X2}>{4}</color>", c.r, c.g, c.b, c.a, value);
        }
    }
}
