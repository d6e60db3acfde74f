/*
 * Holds SystemS state fields and wraps Cyrillic-to-Latin transliteration from the Cyrillic.Convert
 * library.
 */
using Cyrillic.Convert;

namespace PRITAVEL
{
    partial class SystemS
    {
        public bool APIInicijalizovan = false;
        public float zoom = 1;
        public int printerDPI = 1000;


        public static string CyrillicToLatin(string text)
        {
            return Transliteration.CyrillicToLatin(text);
        }

        public static bool first_string_printed;
    }
}
