/*
 * Keeps one shared connection to a licence and update server for the whole app, and owns the
 * stored licence. AwakeInit must run first to build the HttpClient, because every request method
 * uses it and IsLpfrServerOnline returns false while it is null. Init then loads the encrypted
 * licence from disk, sends client data, checks for an update and starts four background threads.
 * The threads report client data, upload logs, recheck the licence and look for updates in a night
 * window until Quit cancels them. Applying an update, or falling back to a stable version, starts
 * the updater and ends this process.
 */
using PRITAVEL.VPFR;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace PRITAVEL.Singletons
{
    /// <summary>
    /// Lazily created singleton; all state is shared through Ins, and the HTTP client and threads
    /// are static.
    /// </summary>
    class ServerS
    {

        private static readonly object slock = new object();
        private static ServerS instance = null;

        private ServerS()
        {

        }

        public static ServerS Ins
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock once the instance
                // exists, and the second test inside the lock stops two racing threads from each
                // creating one.
                if (instance == null)
                {
                    lock (slock)
                    {
                        if (instance == null)
                        {
                            instance = new ServerS();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Sent as this build's version both in the update check and in the client data report.
        /// </summary>
        public string app_timestamp = "20220812155526";

        public License license;

        private string licence_path;
        private string licence_path_backup;

        /// <summary>
        /// Read from settings on every access, so a changed server link takes effect on the next
        /// request without rebuilding the client.
        /// </summary>
        private static string license_server => SettingsS.Ins.serverLink;
        private static string lpfr_server_check_ep => license_server + "/lpfr/v2/check-online";

        private static HttpClientHandler handler = null;
        private static HttpClient client = null;

        private static Thread clientDataThread = null;
        private static CancellationTokenSource clientDataThreadToken = new CancellationTokenSource();

        private static Thread licenceCheckThread = null;
        private static CancellationTokenSource licenceCheckThreadToken = new CancellationTokenSource();

        private static Thread logsUploadThread = null;
        private static CancellationTokenSource logsUploadThreadToken = new CancellationTokenSource();

        private static Thread thread3AM = null;
        private static CancellationTokenSource thread3AMToken = new CancellationTokenSource();

        /// <summary>
        /// Counts HttpRequestExceptions from SendClientData and is never reset, so from the third
        /// such failure on, each further one rebuilds the client.
        /// </summary>
        private int numErrors = 0;

        public bool IsLicenceValid
        {
            get
            {
                // With no licence loaded or activated, the app counts as unlicensed.
                if (license != null)
                {
                    return license.IsValid();
                }

                return false;
            }
        }

        public bool AwakeInit()
        {
            return SpawnClient();
        }

        public void Init()
        {
            licence_path = FileS.GetAppBaseDir() + "\\data\\licence.lic";
            licence_path_backup = FileS.GetAppBaseDir() + "\\data\\licence_bak.lic";

            try
            {
                // A missing or undecryptable main file only logs, leaving license null or as
                // loaded before.
                if (File.Exists(licence_path))
                {
                    license = JsonConvert.DeserializeObject<License>(StringProtectS.Instance.Decrypt(FileS.ReadAllText(licence_path)));
                }
            }
            catch (Exception e)
            {
                LoggerS.LogError("Licence loading error: " + e.Message);
            }

            try
            {
                // When the backup file exists and decrypts, its licence replaces the one just read
                // from the main file; errors here are ignored silently.
                if (File.Exists(licence_path_backup))
                {
                    license = JsonConvert.DeserializeObject<License>(StringProtectS.Instance.Decrypt(FileS.ReadAllText(licence_path_backup)));
                }
            }
            catch (Exception)
            {
            }

            // The UI is refreshed once after loading, so it reflects whichever file won.
            RestS.Ins.mainForm.UpdateLicencaUI();

            SendClientData();
            this.CheckForUpdateAndUpdate();

            logsUploadThread = new Thread(() =>
            {
                var ct = logsUploadThreadToken.Token;

                while (!logsUploadThreadToken.IsCancellationRequested)
                {
                    SendLogsToServer();

                    // WaitOne returns early when the token is cancelled, so Quit wakes the thread
                    // at once instead of after the hourly pause.
                    ct.WaitHandle.WaitOne(TimeSpan.FromHours(1));
                }
            });

            logsUploadThread.Start();

            clientDataThread = new Thread(() =>
            {
                while (!clientDataThreadToken.IsCancellationRequested)
                {
                    SendClientData();

                    var ct = clientDataThreadToken.Token;

                    // Reports every 120 seconds; the wait returns early on cancellation.
                    ct.WaitHandle.WaitOne(TimeSpan.FromSeconds(120));
                }
            });

            clientDataThread.Start();

            licenceCheckThread = new Thread(() =>
            {
                var ct = licenceCheckThreadToken.Token;

                while (!licenceCheckThreadToken.IsCancellationRequested)
                {
                    PeriodicLicenceCheck();

                    // Rechecks the licence every 7 minutes; the return value is ignored and the
                    // loop condition ends the thread.
                    if (ct.WaitHandle.WaitOne(TimeSpan.FromMinutes(7)))
                    {
                    }
                }
            });

            thread3AM = new Thread(()=>
            {                
                var ct = thread3AMToken.Token;
                while (!thread3AMToken.IsCancellationRequested)
                {
                    var time = DateTime.Now;

                    // Matches 02:41 to 02:59 local time. With 5-minute waits the thread usually
                    // passes through this window three or four times a night, for example at
                    // 02:42, 02:47, 02:52 and 02:57. Each pass runs the update check, and a found
                    // update ends the process.
                    if (time.Hour == 2 && time.Minute > 40)
                    {
                        CheckForUpdateAndUpdate();
                    }

                    ct.WaitHandle.WaitOne(TimeSpan.FromMinutes(5));
                }
            });

            thread3AM.Start();

            // Started last, after the other three threads.
            licenceCheckThread.Start();
        }

        /// <summary>
        /// Cancels all four tokens before joining, so every waiting thread is already woken. Each
        /// join waits at most one second, so Quit can return while a thread is still inside a slow
        /// HTTP call.
        /// </summary>
        public void Quit()
        {
            clientDataThreadToken.Cancel();
            licenceCheckThreadToken.Cancel();
            logsUploadThreadToken.Cancel();
            thread3AMToken.Cancel();

            clientDataThread.Join(1000);
            licenceCheckThread.Join(1000);
            logsUploadThread.Join(1000);
            thread3AM.Join(1000);
        }

        public void CheckForUpdateAndUpdate()
        {
            // Skipped entirely when the server's check endpoint does not answer 200.
            if (!IsLpfrServerOnline()) return;

            try
            {
                string stringContent = "{\"timestamp\": \"" + this.app_timestamp + "\", \"machine_id\": \"" + Algs.Instance.GetPCUniqueID() + "\"}";

                var result = client.PostAsync(license_server + "/esir/v2/check-for-update", new StringContent(stringContent, Encoding.UTF8, "application/json")).GetAwaiter();

                string response = result.GetResult().Content.ReadAsStringAsync().Result;

                // A body containing "false", a non-success status or an HTML page means no update.
                // Any other body is taken as the update target and handed to the updater.
                if(response.Contains("false") || !result.GetResult().IsSuccessStatusCode || response.Contains(@"<!DOCTYPE html>"))
                {
                    return;
                }

                BeginUpdate(response);
            }
            catch (Exception e)
            {
                LoggerS.LogError("Check for updates error: " + e.Message);
            }
        }

        /// <summary>
        /// Uploads pending logs first, then asks the server to switch this machine to its fallback
        /// version.
        /// </summary>
        public void FallbackToStableVersion()
        {
            SendLogsToServer();

            string stringContent = "{\"machine_id\": \"" + Algs.Instance.GetPCUniqueID() + "\"}";
            int check = 0;
            string response = "";
            // Makes at most three attempts. A body containing "ERROR", a non-success status, an
            // HTML page or a thrown exception each uses up one attempt. The exception path counts
            // through the increment at the end of the loop.
            while (check < 3)
            {
                try
                {
                    StringContent stringContentObj = new StringContent(stringContent, Encoding.UTF8, "application/json");

                    var result = client.PostAsync(license_server + "/esir/v2/set-target-version-to-fallback-version", stringContentObj).GetAwaiter();

                    response = result.GetResult().Content.ReadAsStringAsync().Result;

                    if(response.Contains("ERROR") || !result.GetResult().IsSuccessStatusCode)
                    {
                        check++;
                        continue;
                    }

                    if(response.Contains(@"<!DOCTYPE html>"))
                    {
                        check++;
                        continue;
                    }

                    // On success BeginUpdate exits the process, so the return below is reached
                    // only if it does not.
                    BeginUpdate(response);

                    return;
                }
                catch (Exception e)
                {
                    LoggerS.LogError("Failed to fallback: " + e.Message);
                }

                check++;
            }
        }

        /// <summary>
        /// Passes the server's response to the updater as one argument prefixed with "ts_"; a body
        /// X becomes "ts_X".
        /// </summary>
        private void BeginUpdate(string ts)
        {
            var process = new Process();
            process.StartInfo.FileName = FileS.GetAppBaseDir() + "BRIRIRIO-ESIR_Updater.exe";
            process.StartInfo.Arguments = "ts_" + ts;
            process.Start();
            
            // Exits right after starting the updater with code 1, without running Quit or joining
            // the background threads.
            Environment.Exit(1);
        }

        /// <summary>
        /// The startUpOk flag reaches the server as "startup_ok" "1" or "0". Init and the reporting
        /// thread both rely on the default of true.
        /// </summary>
        public void SendClientData(bool startUpOk = true)
        {
            if (!IsLpfrServerOnline()) return;

            try
            {
                // Integer division gives whole MiB, rounded down; 157,286,400 bytes becomes 150.
                long workingSetMemory = System.Diagnostics.Process.GetCurrentProcess().WorkingSet64 / (1024 * 1024);

                VSDCApiClientS vpfr = VSDCApiClientS.Instance;

                // The JSON is built by string concatenation, so every value, including numbers and
                // flags, is sent as a JSON string.
                StringBuilder stringContent = new StringBuilder("{");

                stringContent.Append("\"pfx_JID\": \"" + vpfr.lastJID + "\", ");
                stringContent.Append("\"pfx_PIB\": \"" + vpfr.lastPIB + "\", ");
                stringContent.Append("\"pfx_naziv_prodajnog_mesta\": \"" + vpfr.lastNazivProdajnogMesta + "\", ");
                stringContent.Append("\"up_time\": \"" + RestS.Ins.mainForm.upTimeStr + "\", ");
                stringContent.Append("\"vpfr_configured\": \"" + (vpfr.configured ? 1 : 0) + "\", ");
                stringContent.Append("\"machine_id\": \"" + Algs.Instance.GetPCUniqueID() + "\", ");
                stringContent.Append("\"pfx_naziv_poslovnog_subjekta\": \"" + vpfr.lastNazivPoslovnogSubjekta + "\", ");
                stringContent.Append("\"current_version\": \"" + this.app_timestamp + "\", ");
                stringContent.Append("\"ram_usage\": \"" + workingSetMemory + "\", ");

                stringContent.Append("\"startup_ok\": \"" + (startUpOk ? 1 : 0) + "\"");

                stringContent.Append("}");

                var result = client.PostAsync(license_server + "/esir/v2/set-client-data", new StringContent(stringContent.ToString(), Encoding.UTF8, "application/json")).GetAwaiter();

                // The response body is read but not checked.
                string response = result.GetResult().Content.ReadAsStringAsync().Result;
            }
            catch (HttpRequestException hre)
            {
                // Only HTTP-level failures count toward rebuilding the client; other exceptions
                // are just logged.
                numErrors++;

                if (numErrors > 2)
                {
                    SpawnClient();
                }
                
                LoggerS.LogError("Send client data error: " + hre.InnerException?.Message + hre.Message);
            }
            catch (Exception e)
            {
                LoggerS.LogError("Send client data error: " + e.Message);
            }
        }

        public void SendLogsToServer()
        {
            try
            {
                // The online check sits inside the try, so any failure in this method, including
                // the upload, is swallowed without logging.
                if (!IsLpfrServerOnline()) return;

                var logs = LoggerS.GetLogsList();

                LogUpload logUpload = new LogUpload();

                logUpload.machine_id = Algs.Instance.GetPCUniqueID();

                DateTime now = DateTime.Now;

                // Every line in one upload gets the same yyyyMMddHHmmss stamp of the upload time,
                // not the time each message was logged.
                long ts = long.Parse(now.ToString("yyyyMMddHHmmss"));

                foreach (var log in logs)
                {
                    LogLine line = new LogLine();
                    line.timestamp = ts;
                    line.message = log;
                    logUpload.lines.Add(line);
                }

                // The list is built before this check, but nothing is sent when there are no logs.
                if (logs.Count == 0) return;

                {
                    string stringContent = logUpload.ToJsonObjectString();

                    var result = client.PostAsync(license_server + "/esir/v2/post-error-logs", new StringContent(stringContent, Encoding.UTF8, "application/json")).GetAwaiter();

                    string response = result.GetResult().Content.ReadAsStringAsync().Result;

                    // Stored logs are removed only when the response contains "OK". Otherwise they
                    // stay and are sent again on the next hourly pass.
                    if (response.Contains("OK"))
                    {
                        LoggerS.RemoveLogs();
                        logUpload.lines.Clear();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns a message for the user; success turns true only after the licence is built,
        /// shown in the UI and saved.
        /// </summary>
        public string Server_InitLicense(string licence_id, out bool success)
        {
            string message = "";
            success = false;
            try
            {
                StringContent stringContent = new StringContent("{\"licence_id\": \"" + licence_id + "\", \"machine_id\": \"" + Algs.Instance.GetPCUniqueID() + "\"}", Encoding.UTF8, "application/json");
                var result = client.PostAsync(license_server + "/initLicenseEsir", stringContent).GetAwaiter();

                string response = result.GetResult().Content.ReadAsStringAsync().Result;

                try
                {
                    // A body that is not JSON makes this throw, and the outer catch below returns
                    // the raw body as the message.
                    dynamic responseObject = JsonConvert.DeserializeObject(response);

                    try
                    {
                        // If the License constructor throws, the assignment never happens and any
                        // earlier licence stays in place.
                        license = new License(responseObject);
                    }
                    catch (Exception)
                    {
                        message = "Neispravan datum";
                        return message;
                    }

                    RestS.Ins.mainForm.UpdateLicencaUI();
                    SaveLicence();
                    success = true;
                    message = "Licenca je aktivirana.";
                    return message;
                }
                catch (Exception)
                {
                    message = response;
                    return message;
                }
            }
            catch (Exception)
            {
                LoggerS.LogError("License server connection error");
                message = "Server za licencu nije dostupan.";
            }

            return message;
        }

        private void PeriodicLicenceCheck()
        {
            // Nothing to check until a licence is loaded or activated.
            if (license == null) return;

            try
            {
                StringContent stringContent = new StringContent("{\"licence_id\": \"" + license.licence_id + "\", \"machine_id\": \"" + Algs.Instance.GetPCUniqueID() + "\"}", Encoding.UTF8, "application/json");

                // Removes any "version" default header so it is not sent with this or later
                // requests from the shared client.
                if (client.DefaultRequestHeaders.Contains("version"))
                {
                    client.DefaultRequestHeaders.Remove("version");
                }

                var result = client.PostAsync(license_server + "/isValidLicenceEsir", stringContent).GetAwaiter();

                string response = result.GetResult().Content.ReadAsStringAsync().Result;

                bool blocked = license.blocked;

                // Only the exact bodies "false" and "true" change the blocked flag; any other
                // body, such as an error page, leaves it as it was.
                if (response.Equals("false"))
                {
                    license.blocked = true;
                }
                else if (response.Equals("true"))
                {
                    license.blocked = false;
                }

                // Disk writes and UI refresh happen only when the blocked state actually flips,
                // not on every 7-minute check.
                if(blocked != license.blocked)
                {
                    SaveLicence();
                    RestS.Ins.mainForm.UpdateLicencaUI();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Throws away the current client and handler and builds new ones. This runs both at
        /// start-up and after repeated client-data failures.
        /// </summary>
        private bool SpawnClient()
        {
            if (client != null)
            {
                try
                {
                    client.Dispose();
                }
                catch (Exception)
                {
                }
            }

            if (handler != null)
            {
                try
                {
                    handler.Dispose();
                }
                catch (Exception)
                {
                }
            }

            try
            {
                handler = new HttpClientHandler();

                client = new HttpClient(handler);
                // ConnectionClose makes each request ask the server to close the connection
                // afterwards, so stale pooled connections are not reused.
                client.DefaultRequestHeaders.ConnectionClose = true;                
            }
            catch (Exception)
            {
                // A failed build leaves the static fields as far as they got, and the caller gets
                // false.
                return false;
            }

            return true;

        }

        public bool IsLpfrServerOnline()
        {
            // Before AwakeInit has built a client, callers see the server as offline.
            if (client == null) return false;

            try
            {
                var result = client.GetAsync(lpfr_server_check_ep).GetAwaiter();

                // Only a 200 counts as online; other statuses and exceptions return false, and
                // exceptions are written to the console.
                if (result.GetResult().StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                ConsoleS.WriteLine("IsLpfrServerOnline error: " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Writes the same encrypted JSON to the main file and then the backup, so Init can recover
        /// from either.
        /// </summary>
        private void SaveLicence()
        {
            if (this.license == null) return;

            int x = 0;
            // Up to three write attempts per file; after three failures that file is left as it
            // was and no error is reported.
            while (x < 3)
            {
                try
                {
                    FileS.WriteAllText(licence_path, StringProtectS.Instance.Crypt(this.license.ToJsonString()));
                    break;
                }
                catch (Exception)
                {
                    x++;
                }
            }

            x = 0;
            while (x < 3)
            {
                try
                {
                    FileS.WriteAllText(licence_path_backup, StringProtectS.Instance.Crypt(this.license.ToJsonString()));
                    break;
                }
                catch (Exception)
                {
                    x++;
                }
            }
        }
    }
}
