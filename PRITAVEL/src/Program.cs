/*
 * Starts the Windows Forms application. It can hide the console, keeps to a single instance unless
 * launched as a self-restart, raises the process priority and starts a thread that keeps the
 * system awake. It then hooks global exception handlers and runs MainForm. Every failure path
 * calls SelfRestart, which relaunches the executable with "selfStart restartCount_N" and exits, so
 * the new process skips the single-instance check and carries the restart count forward.
 * CleanStayAwakeThread cancels the token that StayAwakeFun waits on.
 */
using PRITAVEL.Singletons;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace PRITAVEL
{
    static class Program
    {
        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);
        const int SW_HIDE = 0;
        const int SW_SHOW = 5;

        /// <summary>
        /// Shared between StayAwakeFun, which waits on it, and CleanStayAwakeThread, which cancels
        /// it; it is never reset, so the stay-awake loop can only be started once per process.
        /// </summary>
        static CancellationTokenSource preventSleepThreadToken = new CancellationTokenSource();
        /// <summary>
        /// Restarts already made, read from the command line; stays 0 on a first launch.
        /// </summary>
        public static int selfStartCount = 0;

        [STAThread]
        static void Main()
        {
            // Points relative paths at the executable's folder, whatever directory the process was
            // launched from.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

            var args = Environment.GetCommandLineArgs();

            var showCmd = false;
            // args[0] is the executable path; an exact "showCmd" anywhere keeps the console
            // visible.
            for(int i=0; i<args.Length; i++)
            {
                if (args[i].Equals("showCmd"))
                {
                    showCmd = true;
                    continue;
                }
            }
            try
            {
                if (!showCmd)
                {
                    // Output is discarded and the console window hidden; any failure here is
                    // swallowed so startup continues.
                    Console.SetOut(TextWriter.Null);
                    ShowWindow(GetConsoleWindow(), SW_HIDE);
                }
                else
                {
                    var handle = GetConsoleWindow();
                    if (handle != IntPtr.Zero)
                    {
                        // Set only when a console window really exists, even with showCmd given.
                        ConsoleS.hasConsole = true;
                    }
                }
            }catch(Exception e)
            {

            }

            var started = false;
            // "restartCount_3" sets selfStartCount to 3; a non-numeric suffix leaves it at 0
            // because TryParse writes 0 on failure.
            for (int i = 0; i < args.Length; i++)
            {
                var opt = args[i];
                if (opt.Equals("selfStart"))
                {
                    started = true;
                    continue;
                }
                if (opt.StartsWith("restartCount_"))
                {
                    int.TryParse(opt.Substring("restartCount_".Length), out selfStartCount);
                    continue;
                }
            }
            if (!started)
            {
                //first check that only 1 instance of app running
                var current = System.Diagnostics.Process.GetCurrentProcess();
                // A relaunch skips this check because the old process is still alive until it
                // calls Environment.Exit.
                var processes = System.Diagnostics.Process.GetProcessesByName(current.ProcessName);
                //Loop through the running processes in with the same name 
                for (int i=0; i<processes.Length; i++)
                {
                    var process = processes[i];
                    //Ignore the current process 
                    if (process.Id != current.Id && current.ProcessName.Equals(process.ProcessName))
                    {
                        // Another instance exists, so this one ends without showing any window.
                        return;
                    }
                }
            }

            var form = new MainForm();
            System.Diagnostics.Process.GetCurrentProcess().PriorityClass = System.Diagnostics.ProcessPriorityClass.High;
            // A default, foreground thread: it keeps the process running after the form closes
            // until CleanStayAwakeThread stops it.
            preventSleepThread = new Thread(StayAwakeFun);
            preventSleepThread.Start();

            // ThreadException covers exceptions on the UI thread; UnhandledException below covers
            // the other threads.
            Application.ThreadException += new ThreadExceptionEventHandler(MyCommonExceptionHandlingMethod);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            form.StartPosition = FormStartPosition.CenterScreen;
            try
            {
                // Exceptions escaping the message loop land here; SelfRestart exits the process,
                // unless the restart limit is reached.
                Application.Run(form);
            }
            catch (Exception e)
            {
                LoggerS.LogError("GLOBAL EXCEPTION CAUGHT1: " + e.Message + "; ST: " + e.StackTrace);
                SelfRestart();
            }
            catch
            {
                LoggerS.LogError("GLOBAL EXCEPTION CAUGHT1 native");
                SelfRestart();
            }
            // Reached when no restart followed: the stay-awake thread and the services' threads
            // would keep the process alive, so it quits as the tray's "Izlaz" does.
            SystemS.Ins.Quit();
        }
        /// <summary>
        /// Logs the failure, sends the logs and relaunches.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            LoggerS.LogError("GLOBAL EXCEPTION CAUGHT2: " + exception.Message + "; ST: " + exception.StackTrace);
            ServerS.Ins.SendLogsToServer();
            SelfRestart();
        }
        private static void MyCommonExceptionHandlingMethod(Object sender, ThreadExceptionEventArgs e)
        {
            LoggerS.LogError("GLOBAL EXCEPTION CAUGHT3: " + e.Exception.Message + "; ST: " + e.Exception.StackTrace);
            ServerS.Ins.SendLogsToServer();
            SelfRestart();
        }
        /// <summary>
        /// With selfStartCount 2 this starts "selfStart restartCount_3" and exits with code 1; logs
        /// are sent first so they are not lost with the process.
        /// </summary>
        public static void SelfRestart()
        {
            // After five relaunches, with restartCount_5 on the command line, no further restart
            // happens and the failing process is left to end on its own (Main then quits).
            if (selfStartCount >= 5)
            {
                return;
            }
            else
            {
                ServerS.Ins.SendLogsToServer();
                var nproc = new System.Diagnostics.Process();
                var par = "selfStart " + "restartCount_" + (selfStartCount + 1).ToString();
                nproc.StartInfo.FileName = System.Windows.Forms.Application.ExecutablePath;
                nproc.StartInfo.Arguments = par;
                nproc.Start();
                Environment.Exit(1);
            }
        }
        private static uint prevExecState;
        internal static class NativeMethods
        {
            // Import SetThreadExecutionState Win32 API and necessary flags
            [DllImport("kernel32.dll")]
            public static extern uint SetThreadExecutionState(uint esFlags);
            /// <summary>
            /// ES_CONTINUOUS keeps the flag in force until it is changed, and ES_SYSTEM_REQUIRED
            /// blocks idle sleep.
            /// </summary>
            public const uint ES_CONTINUOUS = 0x80000000;
            public const uint ES_SYSTEM_REQUIRED = 0x00000001;
        }
        private static void StayAwakeFun()
        {
            while (!preventSleepThreadToken.IsCancellationRequested)
            {
                // Prevent Idle-to-Sleep (monitor is not turned off)
                prevExecState = NativeMethods.SetThreadExecutionState(
                    NativeMethods.ES_CONTINUOUS | NativeMethods.ES_SYSTEM_REQUIRED);
                // WaitOne returns true as soon as the token is cancelled, so shutdown is not
                // delayed; otherwise the call is reissued every 20 seconds.
                if (preventSleepThreadToken.Token.WaitHandle.WaitOne(20 * 1000))
                {
                    break;
                }
            }
        }
        private static Thread preventSleepThread;
        /// <summary>
        /// Called from SystemS.Quit; waits at most one second for the thread to finish.
        /// </summary>
        public static void CleanStayAwakeThread()
        {
            preventSleepThreadToken.Cancel();
            preventSleepThread.Join(1000);
        }
    }
}
