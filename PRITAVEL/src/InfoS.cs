/*
 * Supplies the application's fixed identity strings through one lazily created shared instance.
 * Every property returns a constant or a value built from one.
 */
namespace PRITAVEL
{
    class InfoS
    {
        private static readonly object slock = new object();

        private static InfoS instance = null;

        private InfoS()
        {
        }

        public static InfoS Ins
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating an
                // instance.
                if (instance == null)
                {
                    lock (slock)
                    {
                        if (instance == null)
                        {
                            instance = new InfoS();
                        }
                    }
                }

                return instance;
            }
        }

        public string APP_MODEL_NAME
        {
            get
            {
                return "BRIRIRIO-ESIR";
            }
        }

        public string VERZIJA
        {
            get
            {
                return "0.1";
            }
        }
        public string PROIZVODJAC_DOO
        {
            get
            {
                return "Primerni Sistemi DOO";
            }
        }

        public string ESIR_BROJ
        {
            get
            {
                // Built from VERZIJA, so with version 0.1 this returns "1140/0.1".
                return "1140/" + VERZIJA;
            }
        }
    }
}
