// Runs the updater against the stand-in for the licence and update server (stubs/LicenceServer),
// both from the repo's bin/ folder under mono, and checks that a staged version lands next to the updater.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace ESIR.Tests
{
    public class UpdaterTests
    {
        [Fact]
        public void Updater_InstallsStagedVersionFromServerLink()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "PRITAVEL.slnx"))) root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
            string bin = Path.Combine(root, "bin"), tmp = Path.Combine(Path.GetTempPath(), "esir-upd-" + Guid.NewGuid().ToString("N"));
            string app = Path.Combine(tmp, "app"), staged = Path.Combine(tmp, "staged"), version = Path.Combine(staged, "20990101000000");
            Directory.CreateDirectory(Path.Combine(version, "sub"));
            Directory.CreateDirectory(Path.Combine(app, "data"));
            File.WriteAllText(Path.Combine(version, "marker.txt"), "staged marker");
            File.WriteAllText(Path.Combine(version, "sub", "inner.txt"), "sub file");
            foreach (var f in Directory.GetFiles(bin).Where(f => Path.GetFileName(f) is var n &&
                (n == "BRIRIRIO-ESIR_Updater.exe" || n == "Newtonsoft.Json.dll" || n.StartsWith("DeviceId") && n.EndsWith(".dll"))))
                File.Copy(f, Path.Combine(app, Path.GetFileName(f)));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            File.WriteAllText(Path.Combine(app, "data", "settings.json"), "{\"serverLink\":\"http://localhost:" + port + "\"}");

            Process server = null, updater = null;
            try
            {
                var ready = new ManualResetEventSlim();
                server = Mono(Path.Combine(bin, "stubs", "LicenceServer.exe"), $"--port {port} --staged \"{staged}\" --data \"{Path.Combine(tmp, "data")}\"", tmp, true);
                server.OutputDataReceived += (s, e) => { if (e.Data?.StartsWith("LicenceServer listening") == true) ready.Set(); };
                server.BeginOutputReadLine();
                Assert.True(ready.Wait(30000), "LicenceServer did not start");

                updater = Mono(Path.Combine(app, "BRIRIRIO-ESIR_Updater.exe"), "ts_20990101000000", app, false);
                Assert.True(updater.WaitForExit(60000), "updater did not exit");
                Assert.Equal("staged marker", File.ReadAllText(Path.Combine(app, "marker.txt")));
                Assert.Equal("sub file", File.ReadAllText(Path.Combine(app, "sub", "inner.txt")));
            }
            finally
            {
                foreach (var p in new[] { updater, server })
                    try { if (p != null && !p.HasExited) { p.Kill(); p.WaitForExit(5000); } } catch (Exception) { }
                try { Directory.Delete(tmp, true); } catch (Exception) { }
            }
        }

        static Process Mono(string exe, string args, string dir, bool redirect)
        {
            var psi = new ProcessStartInfo("mono", $"\"{exe}\" {args}") { UseShellExecute = false, WorkingDirectory = dir, RedirectStandardOutput = redirect };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(psi);
        }
    }
}
