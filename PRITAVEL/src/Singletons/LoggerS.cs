/*
 * Appends error messages to data\logs\error_logs.txt under the base directory, and can read back
 * or clear that file. Init must run first to set the path. Until then LogError and GetLogsList
 * quietly fail, while RemoveLogs throws.
 */
using System;
using System.Collections.Generic;

namespace PRITAVEL.Singletons
{
    class LoggerS
    {
        private static string logsPath;

        public static void Init()
        {
            try
            {
                logsPath = FileS.GetAppBaseDir() + @"\data\logs\error_logs.txt";
                System.IO.Directory.CreateDirectory(FileS.GetAppBaseDir() + @"\data\logs");
            }
            catch (Exception ex)
            {
            }
        }
        public static void LogError(string msg)
        {
            lock (LocksS.logsLock)
            {
                try
                {
                    // Each message gets a CRLF, so GetLogsList sees one entry per call unless msg
                    // itself holds line breaks.
                    System.IO.File.AppendAllText(logsPath, msg + "\r\n");
                }
                catch (Exception ex)
                {
                }
            }
        }
        public static List<string> GetLogsList()
        {
            List<string> list = new List<string>();
            try
            {
                string[] ret;
                // Only the file read is locked, and the copy into the list runs after the lock is
                // released.
                lock (LocksS.logsLock)
                    ret = System.IO.File.ReadAllLines(logsPath);
                for (int i = 0; i < ret.Length; i++)
                    list.Add(ret[i]);
            }
            catch (Exception ex)
            {
            }
            // A missing or unreadable file yields an empty list.
            return list;
        }
        public static void RemoveLogs()
        {
            // This has no try block, so IO errors reach the caller.
            lock (LocksS.logsLock)
                System.IO.File.WriteAllText(logsPath, "");
        }
    }
}
