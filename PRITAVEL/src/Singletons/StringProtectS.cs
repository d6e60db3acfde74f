/*
 * Turns strings into reversible ciphertext and back: Crypt encodes the text as UTF-16 bytes,
 * encrypts them with DES under the fixed key and IV, and returns Base64, while Decrypt undoes each
 * step in reverse order. The key and IV live on one lazily created shared instance, so a given
 * text always yields the same output.
 */
namespace PRITAVEL.Singletons
{
    internal class StringProtectS
    {
        private static readonly object slock = new object();
        private static StringProtectS instance = null;

        // OBAVEZNO MORA BITI UNIQUE U ODNOSU NA OSTALE INSTALACIJE I NE SMIJE SE NIKOME DAVATI TEKST KOJI MOŽETE VRATITI NA IZVORNI TEKST!!!
        private byte[] key = { 1, 2, 3, 4, 5, 6, 7, 8 };
        private byte[] iv = { 8, 7, 6, 5, 4, 3, 2, 1 };

        private StringProtectS()
        {
        }

        public static StringProtectS Instance
        {
            get
            {
                // The outer check skips locking once the instance exists, and the inner check
                // stops two threads that both saw null from each creating one.
                if (instance == null)
                    lock (slock)
                        if (instance == null)
                            instance = new StringProtectS();
                return instance;
            }
        }

        public string Crypt(string text)
        {
            var des = System.Security.Cryptography.DES.Create();
            var encryptor = des.CreateEncryptor(key, iv);
            var data = System.Text.Encoding.Unicode.GetBytes(text);
            return System.Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
        }

        public string Decrypt(string text)
        {
            var des = System.Security.Cryptography.DES.Create();
            var decryptor = des.CreateDecryptor(key, iv);
            var data = System.Convert.FromBase64String(text);
            var decdata = decryptor.TransformFinalBlock(data, 0, data.Length);
            return System.Text.Encoding.Unicode.GetString(decdata);
        }
    }
}
