/*
 * Parses hex colour strings into a Unity Color, with one byte per channel.
 */
using System.Globalization;
using UnityEngine;

namespace Temple
{
    public static class ColorExt
    {
        /// <summary>
        /// Reads "#RRGGBB" or "#RRGGBBAA" (the '#' optional); anything else gives the fallback.
        /// </summary>
        public static Color ParseHtmlColor(this string html, Color fallback = default(Color))
        {
            // A null string becomes empty, and its length then fails the check below, so the
            // fallback is returned.
            string hex = html == null ? "" : html.TrimStart('#');
            uint value;
            if ((hex.Length != 6 && hex.Length != 8) ||
                !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return fallback;
            }
            if (hex.Length == 6)
            {
                // Six digits get an opaque alpha byte appended. Example: "#FF8000" reads 0xFF8000,
                // becomes 0xFF8000FF and gives (1, 128/255 ≈ 0.5, 0, 1).
                value = (value << 8) | 0xFF;
            }
            return new Color((value >> 24) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f,
                (value & 0xFF) / 255f);
        }
    }
}
