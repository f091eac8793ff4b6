using System.Globalization;
using System.Linq;

namespace BRIBEVEL.Kart.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// Drops emoji and other pictographs: surrogate pairs, symbols and the joiners between them.
        /// </summary>
        public static string WithoutEmojis(string text)
        {
            return new string(text.Where(c => !char.IsSurrogate(c) && c != '\u200D' && c != '\uFE0F'
                && CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.OtherSymbol).ToArray());
        }

        /// <summary>
        /// Keeps letters, digits, spaces, '-' and '_', trimmed: "Bob's Phone!" gives "Bobs Phone".
        /// </summary>
        public static string SanitizeDeviceName(string name)
        {
            return new string(name.Where(c => char.IsLetterOrDigit(c) || c == ' ' || c == '-' || c == '_').ToArray()).Trim();
        }

        /// <summary>
        /// An English ordinal: 1st, 2nd, 3rd, 4th, 11th, 12th, 13th, 21st.
        /// </summary>
        public static string PositionString(int position)
        {
            var suffix = "th";
            if (position % 100 < 11 || position % 100 > 13)
            {
                switch (position % 10)
                {
                    case 1: suffix = "st"; break;
                    case 2: suffix = "nd"; break;
                    case 3: suffix = "rd"; break;
                }
            }

            return position + suffix;
        }
    }
}
