using System.Diagnostics;
using System.IO;
using System.Linq;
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
                    Assert.Contains(Algs.Instance.GetPCUniqueID(), File.ReadAllText(Path.Combine(data, "client-data.jsonl")));

                    var settings = new SettingsForm();
                    settings.Show();
                    Assert.Contains("PDF", Ui.Find<ComboBox>(settings, "printer_combo").Items.Cast<object>().Select(o => o.ToString()));
                    string message = null, state = null;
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
                Assert.Null(ServerS.Ins.license);
                Assert.False(ServerS.Ins.IsLicenceValid);
            }
            finally
            {
                Hosts.Stop(server);
            }
        }
    }
}
