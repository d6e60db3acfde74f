/*
 * Runs a background thread that deletes files not accessed for 14 hours from the directory that
 * FileS returns, repeating hourly until cancelled. A lazily created singleton exposes Init to
 * start the thread and Quit to cancel and join it. Quit needs Init to have run first, because it
 * joins the thread Init creates. Errors during a sweep are logged, and the loop goes on.
 */
using System;
using System.IO;
using System.Threading;

namespace PRITAVEL.Singletons
{
    class WorkersS
    {
        private static readonly object slock = new object();

        private static WorkersS instance = null;
        private WorkersS() { }

        public static WorkersS Ins
        {
            get
            {
                // The unlocked test skips the lock once the instance exists, and the locked test
                // stops two racing threads from creating two instances.
                if (instance == null)
                {
                    lock (slock)
                    {
                        if (instance == null)
                            instance = new WorkersS();
                    }
                }
                return instance;
            }
        }

        private static Thread removeSavedInvoicesThread = null;
        private static CancellationTokenSource removeSavedInvoicesThreadToken = new CancellationTokenSource();

        public void Init()
        {
            removeSavedInvoicesThread = new Thread(() =>
            {
                while (!removeSavedInvoicesThreadToken.IsCancellationRequested)
                {
                    RemoveOldInvoices();
                    // WaitOne returns true on cancellation, so Quit cuts the 60-minute pause
                    // short.
                    if (removeSavedInvoicesThreadToken.Token.WaitHandle.WaitOne(TimeSpan.FromMinutes(60)))
                        break;
                }
            });
            removeSavedInvoicesThread.Start();
        }

        public void Quit()
        {
            removeSavedInvoicesThreadToken.Cancel();
            removeSavedInvoicesThread.Join(1000);
        }

        private void RemoveOldInvoices()
        {
            string path = FileS.GetJidPosResponsesBaseDirectory();
            if (!System.IO.Directory.Exists(path))
                return;

            try
            {
                string[] files = System.IO.Directory.GetFiles(path);
                for (int i = 0; i < files.Length; i++)
                {
                    FileInfo file = new FileInfo(files[i]);
                    // At 20:00 the cutoff is 06:00, so a file last accessed at 05:59 is deleted.
                    if (file.LastAccessTime < DateTime.Now.AddHours(-14))
                        file.Delete();
                }
            }
            catch (Exception e)
            {
                // One failing file ends the whole sweep, and the rest wait an hour.
                LoggerS.LogError("Failed to delete old invoices: " + e.Message);
            }
        }
    }
}
