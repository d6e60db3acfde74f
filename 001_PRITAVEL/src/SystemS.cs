using Cyrillic.Convert;

namespace PRITAVEL
{
    /// <summary>
    /// Runtime state that is not persisted, created lazily on first access.
    /// </summary>
    public class SystemS
    {
        public bool APIInicijalizovan = false;
        public float zoom = 1;
        public int printerDPI = 1000;

        private static SystemS instance;
        public static SystemS Ins
        {
            get
            {
                if (instance == null)
                {
                    instance = new SystemS();
                }
                return instance;
            }
        }



        public void Init()
        {
            APIInicijalizovan = true;
            // Always 1.0 here, since the factor is 100 / 100.
            zoom = 100 / 100f;
        }

        public static string CyrillicToLatin(string text)
        {
            return Transliteration.CyrillicToLatin(text);
        }

        public static bool first_string_printed;
    }
}
