/*
 * Replaces the application's files with an update package from the server, then relaunches the
 * application. Main takes the target version from a "ts_" argument or, with a "fallback" argument,
 * asks the server for a fallback version using a machine identifier. It waits for the running
 * BRIRIRIO-ESIR process to end, killing it if needed. It then downloads the update zip, extracts
 * it into a temp folder and moves that tree over the application folder. The server base address
 * is read once into a static field before any request is made.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using DeviceId;
using System.Net.Http;

namespace PRITAVEL_Updater
{
    class Program
    {
        // The server address is the ESIR's "serverLink" setting (data\settings.json); this address is the default.
        private static string license_server = ServerLink("http://203.0.113.17:4545");

        /// <summary>
        /// Any failure to read or parse the settings file, or a blank value, returns the fallback.
        /// Trailing slashes are trimmed so that appending "/esir/..." gives a single slash, for
        /// example "x/" becomes "x".
        /// </summary>
        private static string ServerLink(string fallback)
        {
            try
            {
                string link = (string)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "\\data\\settings.json"))["serverLink"];
                if (!string.IsNullOrWhiteSpace(link)) return link.TrimEnd('/');
            }
            catch (Exception)
            {
            }
            return fallback;
        }

        static void Main(string[] args)
        {
            // Makes the relative paths "update.zip", "./temp" and "./" resolve to the executable's
            // folder rather than the folder it was launched from.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

            bool fallback = false;
            foreach (string item in args)
            {
                // Any argument containing "fallback" counts, and it overrides a "ts_" argument.
                if (item.Contains("fallback"))
                {
                    fallback = true;
                    break;
                }
            }

            string timestamp = "";
            foreach (string item in args)
            {
                if (item.StartsWith("ts_"))
                {
                    // For an argument such as "ts_12345" the version is "12345".
                    timestamp = item.Substring(3, item.Length - 3);
                    break;
                }
            }

            if (fallback)
            {
                timestamp = Get_FallbackToStableVersion();
            }


            // With no version from the arguments or the server, the updater exits with code 1 and
            // does not relaunch the application.
            if (timestamp.Length == 0)
            {
                Environment.Exit(1);
                return;
            }


            Console.WriteLine("Timestamp: " + timestamp);

            int count = 0;
            // Checks once per second; the first four checks only wait, and from the fifth on, one
            // running instance is killed per pass until none remain. A process that exits after
            // two seconds ends the loop on the second pass.
            while (true)
            {
                count++;
                System.Threading.Thread.Sleep(1000);
                var process = Process.GetProcessesByName("BRIRIRIO-ESIR");
                if (count >= 5 && process.Length > 0)
                {
                    process[0].Kill();
                }

                if (process.Length == 0)
                {
                    break;
                }
            }


            string step = "";
            try
            {
                WebClient wc = new WebClient();
                // The server selects the package by this "version" header.
                wc.Headers.Add("version", timestamp);
                byte[] updateZip = wc.DownloadData(license_server + "/esir/v2/download-update");
                File.WriteAllBytes("update.zip", updateZip);

                ZipArchive archive = ZipFile.Open("update.zip", ZipArchiveMode.Read);

                try
                {
                    // Clears a temp folder left by an earlier run so extraction starts from an
                    // empty folder.
                    if (Directory.Exists("./temp"))
                    {
                        Directory.Delete("./temp", true);
                    }
                }
                catch (Exception)
                { 
                }

                Directory.CreateDirectory("./temp");

                archive.ExtractToDirectory("./temp");

                // Overwrites existing application files with the extracted ones and removes the
                // temp folder.
                MoveDirectory("./temp", "./");

                try
                {
                    if (Directory.Exists("./temp"))
                    {
                        Directory.Delete("./temp");
                    }
                }
                catch (Exception)
                { 
                }

                // The archive is closed before the zip file is deleted, since an open archive
                // holds the file.
                archive.Dispose();

                File.Delete("update.zip");

            }
            catch (Exception e)
            {
                Console.WriteLine("error," + step + ": " + e.Message);
            }

            try
            {
                // Relaunches the application whether or not the update succeeded.
                Process p = new Process();
                p.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\BRIRIRIO-ESIR.exe";
                p.StartInfo.Arguments = "selfStart";
                p.Start();
            }
            catch (Exception)
            {
            }
        }

        public static void MoveDirectory(string source, string target)
        {
            // Walks the tree depth first with an explicit stack of source and target pairs instead
            // of recursion.
            var stack = new Stack<Folders>();
            stack.Push(new Folders(source, target));

            while (stack.Count > 0)
            {
                var folders = stack.Pop();
                Directory.CreateDirectory(folders.Target);
                foreach (var file in Directory.GetFiles(folders.Source, "*.*"))
                {

                    // A file that cannot be deleted or moved is skipped so the rest of the tree
                    // still moves.
                    try
                    {
                        string targetFile = Path.Combine(folders.Target, Path.GetFileName(file));
                        if (File.Exists(targetFile)) File.Delete(targetFile);
                        File.Move(file, targetFile);
                    }
                    catch (Exception)
                    { 
                    }
                }

                foreach (var folder in Directory.GetDirectories(folders.Source))
                {
                    stack.Push(new Folders(folder, Path.Combine(folders.Target, Path.GetFileName(folder))));
                }
            }
            Directory.Delete(source, true);
        }

        public static string Get_FallbackToStableVersion()
        {
            HttpClientHandler handler = new HttpClientHandler();
            HttpClient client = new HttpClient(handler);
            client.DefaultRequestHeaders.ConnectionClose = true;

            string postData = "{" +
                 "\"machine_id\": \"" + GetPCUniqueID() + "\"" +
                 "}";

            // Tries up to three times; a reply counts only if its status is success and the body
            // contains neither "ERROR" nor an HTML page, and the body itself is returned as the
            // version.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    StringContent data = new StringContent(postData, Encoding.UTF8, "application/json");
                    var responsedata = client.PostAsync(license_server + "/esir/v2/set-target-version-to-fallback-version", data);
                    string responsetext = responsedata.GetAwaiter().GetResult().Content.ReadAsStringAsync().Result;

                    if (responsedata.Result.IsSuccessStatusCode && !responsetext.Contains("ERROR") && !responsetext.Contains("<!DOCTYPE html>"))
                    {
                        return responsetext;
                    }
                }
                catch (Exception)
                {
                }
            }
            return "";
        }

        public static string GetPCUniqueID()
        {
            // The identifier combines machine name, OS version, MAC address and user name, so it
            // changes if any of these change.
            string result = new DeviceIdBuilder()
            .AddMachineName()
            .AddOsVersion()
            .AddMacAddress(true)
            .AddUserName()
            .ToString();

            return result;
        }
    }
}
