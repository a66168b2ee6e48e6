// Stand-in for UnityEngine (not Unity's code): value types with real maths.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>Reads colours written as HTML strings.</summary>
    public static class ColorUtility
    {
        private static readonly Dictionary<string, string> Names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "red", "#FF0000" }, { "cyan", "#00FFFF" }, { "blue", "#0000FF" }, { "darkblue", "#0000A0" },
            { "lightblue", "#ADD8E6" }, { "purple", "#800080" }, { "yellow", "#FFFF00" }, { "lime", "#00FF00" },
            { "fuchsia", "#FF00FF" }, { "white", "#FFFFFF" }, { "silver", "#C0C0C0" }, { "grey", "#808080" },
            { "black", "#000000" }, { "orange", "#FFA500" }, { "brown", "#A52A2A" }, { "maroon", "#800000" },
            { "green", "#008000" }, { "olive", "#808000" }, { "navy", "#000080" }, { "teal", "#008080" },
            { "aqua", "#00FFFF" }, { "magenta", "#FF00FF" },
        };

        /// <summary>
        /// Accepts "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" (hex digits, alpha 255 when absent) and the
        /// colour names listed above. On failure color is (0, 0, 0, 0).
        /// </summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 0f);
            if (string.IsNullOrEmpty(htmlString)) return false;
            string text = htmlString;
            string hex;
            if (!Names.TryGetValue(text, out hex)) hex = text;
            if (hex.Length < 2 || hex[0] != '#') return false;
            string digits = hex.Substring(1);
            if (digits.Length == 3 || digits.Length == 4)
            {
                // Short form: each digit stands for a doubled digit (F -> FF).
                string longForm = "";
                foreach (char c in digits) longForm += new string(c, 2);
                digits = longForm;
            }
            if (digits.Length != 6 && digits.Length != 8) return false;
            byte[] channels = { 0, 0, 0, 255 };
            for (int i = 0; i < digits.Length / 2; i++)
            {
                if (!byte.TryParse(digits.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out channels[i]))
                {
                    return false;
                }
            }
            color = new Color32(channels[0], channels[1], channels[2], channels[3]);
            return true;
        }
    }
}
