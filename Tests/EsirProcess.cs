// Runs the real ESIR the way a user does: a fresh copy of the repo's bin/ folder with its own
// data/settings.json, the LPFR stand-in (PIN 1234) and the licence stand-in, everything under mono
// with MONO_IOMAP=all and the inherited DISPLAY. Shared by the tests of the "Esir" collection; all
// its processes are killed by pid on dispose.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using Xunit;

namespace ESIR.Tests
{
    [CollectionDefinition("Esir")]
    public class EsirCollection : ICollectionFixture<EsirProcess> { }

    public sealed class EsirProcess : IDisposable
    {
        public const string Pin = "1234";

        /// <summary>The copied program folder, and the ports of the ESIR API and its hosts.</summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "esir-" + Guid.NewGuid().ToString("N"));
        public readonly int ApiPort = Hosts.FreePort();
        public int LpfrPort, LicencePort;
        public Process Esir;
        public string LpfrUrl => "http://127.0.0.1:" + LpfrPort + "/api/v3";

        readonly List<Process> started = new List<Process>();
        readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public EsirProcess()
        {
            try
            {
                CopyDir(Hosts.Bin, Dir);
                started.Add(Hosts.StandIn("FiscalApi", "--role lpfr --pin " + Pin, out LpfrPort));
                started.Add(Hosts.StandIn("LicenceServer", $"--data \"{Path.Combine(Dir, "licence")}\"", out LicencePort));
                Directory.CreateDirectory(Path.Combine(Dir, "data"));
                File.WriteAllText(Path.Combine(Dir, "data", "settings.json"), "{\"lpfrIP\":\"" + LpfrUrl + "\",\"serverLink\":\"http://localhost:" + LicencePort +
                    "\",\"esirAPIPort\":\"" + ApiPort + "\",\"printerName\":\"PDF\"}");
                Process esir = Esir = Hosts.Mono(Path.Combine(Dir, "BRIRIRIO-ESIR.exe"), "", Dir);
                started.Add(esir);
                // The API starts before the database and the LPFR client; the status needs both.
                Assert.True(Hosts.WaitFor(() => Get("/esir/status/").Status == 200),
                    "the ESIR API did not answer" + (esir.HasExited ? "; the ESIR ended with " + esir.ExitCode : ""));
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
            Hosts.Stop(started.ToArray());
            // A self-restarted ESIR or a started updater runs from the copy too, under a pid of its own.
            foreach (string proc in Directory.GetDirectories("/proc"))
                if (int.TryParse(Path.GetFileName(proc), out int pid) && ReadOrEmpty(proc + "/cmdline").Contains(Dir))
                    try { Hosts.Stop(Process.GetProcessById(pid)); } catch (Exception) { }
            try { Directory.Delete(Dir, true); } catch (Exception) { }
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
