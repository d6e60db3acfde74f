// Runs the updater against the stand-in for the licence and update server (stubs/LicenceServer),
// both from the repo's bin/ folder under mono, and checks that a staged version lands next to the updater.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace ESIR.Tests
{
    public class UpdaterTests
    {
        [Fact]
        public void Updater_InstallsStagedVersionFromServerLink()
        {
            string tmp = Path.Combine(Path.GetTempPath(), "esir-upd-" + Guid.NewGuid().ToString("N"));
            // The staged version's folder name is the same timestamp the updater is given after
            // "ts_".
            string app = Path.Combine(tmp, "app"), staged = Path.Combine(tmp, "staged"), version = Path.Combine(staged, "20990101000000");
            Directory.CreateDirectory(Path.Combine(version, "sub"));
            Directory.CreateDirectory(Path.Combine(app, "data"));
            File.WriteAllText(Path.Combine(version, "marker.txt"), "staged marker");
            File.WriteAllText(Path.Combine(version, "sub", "inner.txt"), "sub file");
            // Only the updater, Newtonsoft.Json and the DeviceId libraries are copied, so nothing
            // of the staged version is in app before the update.
            foreach (var f in Directory.GetFiles(Hosts.Bin).Where(f => Path.GetFileName(f) is var n &&
                (n == "BRIRIRIO-ESIR_Updater.exe" || n == "Newtonsoft.Json.dll" || n.StartsWith("DeviceId") && n.EndsWith(".dll"))))
                File.Copy(f, Path.Combine(app, Path.GetFileName(f)));

            Process server = null, updater = null;
            try
            {
                server = Hosts.StandIn("LicenceServer", $"--staged \"{staged}\" --data \"{Path.Combine(tmp, "data")}\"", out int port);
                // The updater finds the server through serverLink in data/settings.json.
                File.WriteAllText(Path.Combine(app, "data", "settings.json"), "{\"serverLink\":\"http://localhost:" + port + "\"}");
                updater = Hosts.Mono(Path.Combine(app, "BRIRIRIO-ESIR_Updater.exe"), "ts_20990101000000", app);
                Assert.True(updater.WaitForExit(60000), "updater did not exit");
                // Files of the version, subfolders included, must end up in the app folder.
                Assert.Equal("staged marker", File.ReadAllText(Path.Combine(app, "marker.txt")));
                Assert.Equal("sub file", File.ReadAllText(Path.Combine(app, "sub", "inner.txt")));
            }
            finally
            {
                Hosts.Stop(updater, server);
                // The temp folder may still be locked, so a failed delete is ignored.
                try { Directory.Delete(tmp, true); } catch (Exception) { }
            }
        }
    }
}
