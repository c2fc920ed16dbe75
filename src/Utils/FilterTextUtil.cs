using System.Globalization;
using System.Text;

namespace 文字转语音.Utils
{
    public class FilterTextUtil
    {
        /// <summary>
        /// Removes what speech can't read: emoji and other pictographs, their modifiers and
        /// joiners, and control characters other than line breaks and tabs. Letters, digits,
        /// punctuation, spaces and the editor's markers ("[0.5秒]", "[行=hang2]", "[儿]") stay.
        /// </summary>
        public static string filterText(string text)
        {
            var kept = new StringBuilder(text.Length);
            foreach (Rune rune in text.EnumerateRunes())
            {
                if (rune.Value == '\r' || rune.Value == '\n' || rune.Value == '\t')
                {
                    kept.Append(rune.ToString());
                    continue;
                }
                bool variationSelector = (rune.Value >= 0xFE00 && rune.Value <= 0xFE0F) || (rune.Value >= 0xE0100 && rune.Value <= 0xE01EF);
                switch (Rune.GetUnicodeCategory(rune))
                {
                    case UnicodeCategory.OtherSymbol:
                    case UnicodeCategory.ModifierSymbol:
                    case UnicodeCategory.EnclosingMark:
                    case UnicodeCategory.Control:
                    case UnicodeCategory.Format:
                    case UnicodeCategory.Surrogate:
                    case UnicodeCategory.PrivateUse:
                    case UnicodeCategory.OtherNotAssigned:
                        break;
                    default:
                        if (!variationSelector)
                        {
                            kept.Append(rune.ToString());
                        }
                        break;
                }
            }
            return kept.ToString();
        }
    }
}
