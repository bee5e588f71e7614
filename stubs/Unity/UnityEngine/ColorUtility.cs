// Stand-in for the Unity engine: parses HTML colour strings.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        /// <summary>
        /// Reads "#RRGGBB" or "#RRGGBBAA".
        /// </summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.clear;
            // Only #RRGGBB and #RRGGBBAA pass here; Unity also takes #RGB, #RGBA and colour names.
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#' || (htmlString.Length != 7 && htmlString.Length != 9))
            {
                return false;
            }
            var channels = new float[] { 1f, 1f, 1f, 1f };
            for (int i = 0; i < (htmlString.Length - 1) / 2; i++)
            {
                if (!byte.TryParse(htmlString.AsSpan(1 + i * 2, 2), NumberStyles.HexNumber, null, out byte value))
                {
                    return false;
                }
                channels[i] = value / 255f;
            }
            color = new Color(channels[0], channels[1], channels[2], channels[3]);
            return true;
        }
    }
}
