/*
 * Runs ServerS against real HTTP servers on free local ports. The first test uses a LicenceServer
 * process started by Hosts.StandIn with its own data folder. It checks that client data reaches
 * that process, that the settings dialog lists the CUPS printers, and that an unknown licence id
 * is refused. The second test uses an in-process HttpListener as the update server and checks that
 * an error page does not lead to a failed updater start. Each test stops its server in finally.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PRITAVEL;
using PRITAVEL.Singletons;
using Xunit;

namespace ESIR.Tests
{
    /// <summary>ServerS against the licence server stand-in at the configured serverLink.</summary>
    public class LicenceTests
    {
        [Fact]
        public void ClientDataReachesConfiguredServer_AndSettingsDialogListsPrinters_AndLicenceIsRefused()
        {
            // A random folder per run keeps client-data.jsonl free of lines from earlier runs.
            string data = Path.Combine(Path.GetTempPath(), "esir-lic-" + Path.GetRandomFileName());
            Process server = Hosts.StandIn("LicenceServer", $"--data \"{data}\"", out int port);
            try
            {
                SettingsS.Ins.serverLink = "http://localhost:" + port;
                Ui.Run(() =>
                {
                    var main = new MainForm();
                    Assert.True(ServerS.Ins.AwakeInit());
                    ServerS.Ins.SendClientData();
                    // The machine id must appear in the server's JSON-lines file, which shows the
                    // request reached the configured port.
                    Assert.Contains(Algs.Instance.GetPCUniqueID(), File.ReadAllText(Path.Combine(data, "client-data.jsonl")));

                    var settings = new SettingsForm();
                    settings.Show();
                    // PDF is one of the CUPS queues, so a combo filled from the installed printers
                    // lists it.
                    Assert.Contains("PDF", Ui.Find<ComboBox>(settings, "printer_combo").Items.Cast<object>().Select(o => o.ToString()));
                    string message = null, state = null;
                    // The lambda enters an id, activates, and copies both labels out before
                    // closing, so the asserts can run after the settings button click returns.
                    Ui.WhenOpen<FormLicenca>(dialog =>
                    {
                        Ui.Find<TextBox>(dialog, "licence_id_textbox").Text = "LIC-1";
                        Ui.Find<Button>(dialog, "activate_button").PerformClick();
                        message = Ui.Find<Label>(dialog, "message_label").Text;
                        state = Ui.Find<Label>(dialog, "licence_state_label").Text;
                        dialog.Close();
                    });
                    Ui.Find<Button>(settings, "licenca_btn").PerformClick();
                    settings.Close();
                    main.Dispose();
                    Assert.Equal("Licenca nije pronađena", message);
                    Assert.Equal("Licenca nije pronađena", state);
                });
                // A refused activation leaves no licence object and no valid licence.
                Assert.Null(ServerS.Ins.license);
                Assert.False(ServerS.Ins.IsLicenceValid);
            }
            finally
            {
                Hosts.Stop(server);
            }
        }

        /// <summary>An update server that answers an error page (500, HTML) starts no update.</summary>
        [Fact]
        public void UpdateCheck_ErrorPageDoesNotStartUpdater()
        {
            int port = Hosts.FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    // Serves one request at a time until listener.Stop makes GetContext throw,
                    // which ends the loop through the empty catch.
                    for (var ctx = listener.GetContext(); ; ctx = listener.GetContext())
                    {
                        // Only the online probe succeeds; every other path gets status 500 with an
                        // HTML body.
                        bool online = ctx.Request.Url.AbsolutePath.EndsWith("/check-online");
                        byte[] body = Encoding.UTF8.GetBytes(online ? "OK" : "<html><body>Internal Server Error</body></html>");
                        ctx.Response.StatusCode = online ? 200 : 500;
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                }
                catch (System.Exception) { }
            }) { IsBackground = true }.Start();
            try
            {
                SettingsS.Ins.serverLink = "http://localhost:" + port;
                LoggerS.Init();
                // Clearing the log first means the assertion below sees only lines from this
                // update check.
                LoggerS.RemoveLogs();
                Assert.True(ServerS.Ins.AwakeInit());
                ServerS.Ins.CheckForUpdateAndUpdate();
                // The updater is not next to the test assembly: starting it would fail and be logged.
                Assert.DoesNotContain(LoggerS.GetLogsList(), line => line.StartsWith("Check for updates error"));
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
