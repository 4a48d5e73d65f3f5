// Stand-in for the Unity engine: ColorUtility (HTML colour strings).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        static readonly Dictionary<string, string> named = new Dictionary<string, string> {
            {"red","#FF0000"},{"cyan","#00FFFF"},{"blue","#0000FF"},{"darkblue","#0000A0"},{"lightblue","#ADD8E6"},
            {"purple","#800080"},{"yellow","#FFFF00"},{"lime","#00FF00"},{"fuchsia","#FF00FF"},{"white","#FFFFFF"},
            {"silver","#C0C0C0"},{"grey","#808080"},{"black","#000000"},{"orange","#FFA500"},{"brown","#A52A2A"},
            {"maroon","#800000"},{"green","#008000"},{"olive","#808000"},{"navy","#000080"},{"teal","#008080"},
            {"aqua","#00FFFF"},{"magenta","#FF00FF"} };

        /// <summary>"#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(1, 1, 1, 1);
            if (string.IsNullOrEmpty(htmlString)) return false;
            string s;
            if (named.TryGetValue(htmlString.ToLowerInvariant(), out s)) htmlString = s;
            if (htmlString[0] != '#') return false;
            s = htmlString.Substring(1);
            if (s.Length == 3 || s.Length == 4)
            {
                var longer = "";
                foreach (var ch in s) longer += new string(ch, 2);
                s = longer;
            }
            if (s.Length == 6) s += "FF";
            uint v;
            if (s.Length != 8 || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) return false;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}
