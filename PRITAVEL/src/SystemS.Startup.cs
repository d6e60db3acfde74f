/*
 * SystemS is a lazily created singleton. Init brings the services up in two guarded stages and
 * counts how many succeeded: one success sends client data, and anything short of two falls back
 * to the stable version. Quit stops the services and the stay-awake thread, then ends the process.
 */
using PRITAVEL.Singletons;
using PRITAVEL.VPFR;
using System;

namespace PRITAVEL
{
    partial class SystemS
    {
        static readonly object slock = new object();
        private static SystemS instance = null;
        private SystemS() { }
        public static SystemS Ins
        {
            get
            {
                // Double-checked locking: the outer test avoids the lock once the instance exists,
                // and the inner test stops two racing threads from each creating one.
                if (instance == null)
                {
                    lock (slock)
                    {
                        if (instance == null)
                        {
                            instance = new SystemS();
                        }
                    }
                }
                return instance;
            }
        }

        public void Init()
        {
            APIInicijalizovan = true;
            // A zoom factor of 1.0.
            zoom = 100 / 100f;
            // Runs first so that the later stages can log their errors.
            LoggerS.Init();
            var initState = 0;
            try
            {
                if (ServerS.Ins.AwakeInit())
                {
                    initState++;
                }
            }
            catch (Exception e)
            {
                try
                {
                    LoggerS.LogError("Startup error A: " + e.Message);
                }
                catch (Exception e2)
                {

                }
            }
            // Order matters: an exception at any step skips every later service, and this stage
            // then does not count.
            try
            {
                FileS.HideImportantFolders();
                WorkersS.Ins.Init();
                SettingsS.Ins.Init();
                RestS.Ins.StartRestAPI();
                DatabaseSQLiteS.Ins.Init();
                VSDCApiClientS.Instance.Init();
                APIClientS.Ins.Init();
                ServerS.Ins.Init();
                initState++;
            }
            catch (Exception e)
            {
                try { 
                LoggerS.LogError("Startup error A: " + e.Message);
                }
                catch (Exception e2)
                {

                }
            }
            // A count of 1 means exactly one stage succeeded, whichever it was.
            if (initState == 1)
            {
                try
                {
                    ServerS.Ins.SendClientData(false);
                }
                catch (Exception e)
                {

                }
            }
            // Runs for 0 or 1 successful stages.
            if (initState != 2)
            {
                ServerS.Ins.FallbackToStableVersion();
            }
        }
        /// <summary>
        /// The stay-awake thread is stopped before the exit; otherwise that foreground thread would
        /// keep the process alive.
        /// </summary>
        public void Quit()
        {
            RestS.Ins.StopRestAPI();
            ServerS.Ins.Quit();
            SettingsS.Ins.Quit();
            WorkersS.Ins.Quit();
            RestS.Ins.mainForm.Quit();
            Program.CleanStayAwakeThread();
            try
            {
                Environment.Exit(1);
            }catch(Exception e)
            {

            }
        }
    }
}
