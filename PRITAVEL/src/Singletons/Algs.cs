/*
 * Shared helpers reached through one lazily created instance: a machine fingerprint string,
 * Serbian Cyrillic/Latin transliteration through Cyrillic.Convert, and float formatting with comma
 * decimals and dot grouping. The instance keeps one Conversion object and one NumberFormatInfo
 * that later calls reuse.
 */
using Cyrillic.Convert;
using DeviceId;
using System.Globalization;

namespace PRITAVEL.Singletons
{
    class Algs
    {
        private static readonly object slock = new object();
        private static Algs instance = null;
        private Conversion conversion = new Conversion();

        NumberFormatInfo numberFormat = new NumberFormatInfo
        {
            NumberDecimalSeparator = ",",
            NumberGroupSeparator = "."
        };


        private Algs()
        {
        }


        public static Algs Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists, and the inner check
                // stops two threads that both passed the outer check from each creating an
                // instance.
                if (instance == null)
                {
                    lock (slock)
                    {
                        if (instance == null)
                        {
                            instance = new Algs();
                        }
                    }
                }

                return instance;
            }
        }


        public string GetPCUniqueID()
        {
            // The string is built from machine name, OS version, MAC address and user name, so the
            // same PC gives a different value under another user account or after those values
            // change.
            var deviceId = new DeviceIdBuilder()
                .AddMachineName()
                .AddOsVersion()
                .AddMacAddress(true)
                .AddUserName()
                .ToString();

            return deviceId;
        }


        public string ToLatin(string c)
        {
            return conversion.SerbianCyrillicToLatin(c);
        }


        public string ToCyrillic(string c)
        {
            return conversion.SerbianLatinToCyrillic(c);
        }


        public string FormatFloatDecimals(float f)
        {
            // With the custom separators, 1234.5f gives "1.234,50" and 0.5f gives "0,50". The "0"
            // before the decimal point keeps a leading zero.
            return f.ToString("###,0.00", numberFormat);
        }
    }
}
