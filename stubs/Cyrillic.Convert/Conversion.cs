// Stand-in for the Cyrillic.Convert library, which no package registry here serves: the Serbian
// transliteration that Algs and SystemS call (Cyrillic to Latin and back), written from its callers.
using System.Collections.Generic;
using System.Text;

namespace Cyrillic.Convert
{
    public class Conversion
    {
        static readonly string[] Cyrillic = { "А", "Б", "В", "Г", "Д", "Ђ", "Е", "Ж", "З", "И", "Ј", "К", "Л", "Љ", "М", "Н", "Њ", "О", "П", "Р", "С", "Т", "Ћ", "У", "Ф", "Х", "Ц", "Ч", "Џ", "Ш" };
        static readonly string[] Latin = { "A", "B", "V", "G", "D", "Đ", "E", "Ž", "Z", "I", "J", "K", "L", "Lj", "M", "N", "Nj", "O", "P", "R", "S", "T", "Ć", "U", "F", "H", "C", "Č", "Dž", "Š" };
        static readonly Dictionary<char, string> ToLatinMap = new Dictionary<char, string>();
        static readonly Dictionary<string, char> ToCyrillicMap = new Dictionary<string, char>();

        static Conversion()
        {
            for (int i = 0; i < Cyrillic.Length; i++)
            {
                char upper = Cyrillic[i][0], lower = char.ToLowerInvariant(upper);
                ToLatinMap[upper] = Latin[i];
                ToLatinMap[lower] = Latin[i].ToLowerInvariant();
                ToCyrillicMap[Latin[i]] = upper;
                ToCyrillicMap[Latin[i].ToUpperInvariant()] = upper;
                ToCyrillicMap[Latin[i].ToLowerInvariant()] = lower;
            }
        }

        public string SerbianCyrillicToLatin(string text)
        {
            if (text == null) return null;
            var sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (!ToLatinMap.TryGetValue(text[i], out string latin)) { sb.Append(text[i]); continue; }
                // A digraph of an all-capital word stays capital: ЉУБАВ gives LJUBAV, Љубав gives Ljubav.
                bool nextUpper = i + 1 < text.Length && char.IsUpper(text[i + 1]);
                bool prevUpper = i > 0 && char.IsUpper(text[i - 1]);
                sb.Append(latin.Length > 1 && char.IsUpper(text[i]) && (nextUpper || (prevUpper && i + 1 == text.Length)) ? latin.ToUpperInvariant() : latin);
            }
            return sb.ToString();
        }

        public string SerbianLatinToCyrillic(string text)
        {
            if (text == null) return null;
            var sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                // Digraphs (lj, nj, dž) come before their single letters.
                if (i + 1 < text.Length && ToCyrillicMap.TryGetValue(text.Substring(i, 2), out char pair))
                {
                    sb.Append(pair);
                    i++;
                }
                else if (ToCyrillicMap.TryGetValue(text[i].ToString(), out char single))
                    sb.Append(single);
                else
                    sb.Append(text[i]);
            }
            return sb.ToString();
        }
    }

    public static class Transliteration
    {
        public static string CyrillicToLatin(string text)
        {
            return new Conversion().SerbianCyrillicToLatin(text);
        }
    }
}
