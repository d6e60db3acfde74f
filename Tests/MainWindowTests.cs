// The program as a user starts it (EsirProcess): Program.Main builds the main window with its
// resources, shows the loading dialog while SystemS.Init runs, and stays up without a self-restart.
using System.Diagnostics;
using System.Linq;
using Xunit;

namespace ESIR.Tests
{
    [Collection("Esir")]
    public class MainWindowTests
    {
        readonly EsirProcess esir;

        public MainWindowTests(EsirProcess esir) { this.esir = esir; }

        /// <summary>Sizes of the visible windows of that title, as "width x height".</summary>
        static string[] Windows(string title)
        {
            var xdotool = Process.Start(new ProcessStartInfo("xdotool", $"search --onlyvisible --name \"^{title}$\" getwindowgeometry %@")
            { UseShellExecute = false, RedirectStandardOutput = true });
            string output = xdotool.StandardOutput.ReadToEnd();
            xdotool.WaitForExit();
            return output.Split('\n').Where(l => l.Contains("Geometry:")).Select(l => l.Split(':')[1].Trim()).ToArray();
        }

        [Fact]
        public void MainWindowOpens_LoadingDialogCloses_NoSelfRestart()
        {
            // The loading dialog has the same title but is 212 wide; the main window is wider.
            Assert.True(Hosts.WaitFor(() => Windows("BRIRIRIO-ESIR") is var w && w.Length == 1 && int.Parse(w[0].Split('x')[0]) > 400, 60),
                "windows: " + string.Join(", ", Windows("BRIRIRIO-ESIR")));
            Assert.False(esir.Esir.HasExited);
        }
    }
}
