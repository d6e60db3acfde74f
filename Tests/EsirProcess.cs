// Runs the real ESIR the way a user does: a fresh copy of the repo's bin/ folder with its own
// data/settings.json, the LPFR stand-in (PIN 1234) and the licence stand-in, everything under mono
// with MONO_IOMAP=all and the inherited DISPLAY. Shared by the tests of the "Esir" collection; all
// its processes are killed by pid on dispose.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace ESIR.Tests
{
    [CollectionDefinition("Esir")]
    public class EsirCollection : ICollectionFixture<EsirProcess> { }

    public sealed class EsirProcess : IDisposable
    {
        public static readonly string RepoBin = FindRepoBin();
        public const string Pin = "1234";

        /// <summary>The copied program folder, and the ports of the ESIR API and its hosts.</summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "esir-" + Guid.NewGuid().ToString("N"));
        public readonly int ApiPort = FreePort(), LpfrPort = FreePort(), LicencePort = FreePort();
        public string LpfrUrl => "http://127.0.0.1:" + LpfrPort + "/api/v3";

        readonly List<Process> started = new List<Process>();
        readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public EsirProcess()
        {
            try
            {
                CopyDir(RepoBin, Dir);
                Directory.CreateDirectory(Path.Combine(Dir, "data"));
                File.WriteAllText(Path.Combine(Dir, "data", "settings.json"), "{\"lpfrIP\":\"" + LpfrUrl + "\",\"serverLink\":\"http://localhost:" + LicencePort +
                    "\",\"esirAPIPort\":\"" + ApiPort + "\",\"printerName\":\"PDF\"}");
                started.Add(StartMono(Path.Combine(Dir, "stubs", "FiscalApi.exe"), $"--role lpfr --port {LpfrPort} --pin {Pin}", Dir));
                started.Add(StartMono(Path.Combine(Dir, "stubs", "LicenceServer.exe"), $"--port {LicencePort}", Dir));
                WaitFor(() => Answers(LpfrUrl + "/attention") && Answers($"http://localhost:{LicencePort}/lpfr/v2/check-online"), "the stand-ins");
                started.Add(StartMono(Path.Combine(Dir, "BRIRIRIO-ESIR.exe"), "", Dir));
                // The API starts before the database and the LPFR client; the status needs both.
                WaitFor(() => Get("/esir/status/").Status == 200, "the ESIR API");
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        public (int Status, string Body) Get(string path) => Call("GET", path);
        public (int Status, string Body) Post(string path, string body = "") => Call("POST", path, new StringContent(body, Encoding.UTF8));

        public (int Status, string Body) Call(string method, string path, HttpContent content = null)
        {
            var r = http.SendAsync(new HttpRequestMessage(new HttpMethod(method), "http://127.0.0.1:" + ApiPort + path) { Content = content }).GetAwaiter().GetResult();
            return ((int)r.StatusCode, r.Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }

        public void Dispose()
        {
            foreach (Process p in started)
                Kill(p.Id);
            // A self-restarted ESIR or a started updater runs from the copy too, under a pid of its own.
            foreach (string proc in Directory.GetDirectories("/proc"))
                if (int.TryParse(Path.GetFileName(proc), out int pid) && ReadOrEmpty(proc + "/cmdline").Contains(Dir))
                    Kill(pid);
            try { Directory.Delete(Dir, true); } catch (Exception) { }
        }

        public static Process StartMono(string exe, string args, string workDir)
        {
            var psi = new ProcessStartInfo("mono", $"\"{exe}\" {args}") { UseShellExecute = false, WorkingDirectory = workDir };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(psi);
        }

        public static void Kill(int pid)
        {
            try
            {
                Process p = Process.GetProcessById(pid);
                p.Kill();
                p.WaitForExit(5000);
            }
            catch (Exception) { }
        }

        public static void WaitFor(Func<bool> ready, string what, int seconds = 90)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(250))
                try { if (ready()) return; } catch (Exception) { }
            throw new TimeoutException(what + " did not answer in " + seconds + " s");
        }

        public static bool Answers(string url)
        {
            using (var c = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                return c.GetAsync(url).GetAwaiter().GetResult().IsSuccessStatusCode;
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static string FindRepoBin()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "PRITAVEL.slnx")))
                root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
            return Path.Combine(root, "bin");
        }

        // bin/data (a start.sh run's settings and database) stays behind.
        static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                if (Path.GetFileName(d) != "data")
                    CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
        }

        static string ReadOrEmpty(string path)
        {
            try { return File.ReadAllText(path); } catch (Exception) { return ""; }
        }
    }
}
