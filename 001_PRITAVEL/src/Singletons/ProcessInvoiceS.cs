namespace PRITAVEL.Singletons
{
    internal class ProcessInvoiceS
    {
        private static readonly object slock = new object();
        private static ProcessInvoiceS instance = null;

        private ProcessInvoiceS()
        {
        }

        public static ProcessInvoiceS Ins
        {
            get
            {
                // The unlocked check lets later calls skip the lock once the instance exists.
                if (instance == null)
                {
                    lock (slock)
                    {
                        if (instance == null)
                        {
                            // The second null check inside the lock stops two threads that both
                            // passed the first check from each creating an instance.
                            instance = new ProcessInvoiceS();
                        }
                    }
                }
                return instance;
            }
        }
    }
}
