using System;
using System.IO;
using PRITAVEL;
using PRITAVEL.Singletons;
using PRITAVEL.VPFR;
using Xunit;

namespace ESIR.Tests
{
    public class VsdcCertificateTests
    {
        [Fact]
        public void VpfrSettings_ReadTheTaxIdFromTheCertificate()
        {
            // make-cert.sh puts CERT_TIN in the extension found through the Enhanced Key Usage.
            Environment.SetEnvironmentVariable("CERT_TIN", "123456789");
            try { Hosts.MakeCertificate(Path.Combine(FileS.GetAppBaseDir(), "data", "pfx"), "pib.pfx", "tajna"); }
            finally { Environment.SetEnvironmentVariable("CERT_TIN", null); }
            // SetVSDCSettings shows the VPFR state on the main window.
            Ui.Run(() => Assert.NotEqual(IntPtr.Zero, new MainForm().Handle));

            Assert.True(VSDCApiClientS.Instance.SetVSDCSettings(new VSDCConfig { pfxName = "pib.pfx", pfxPassword = "tajna", PAC = "PAC123", vsdcUrl = "http://127.0.0.1:1/api/v3" }));
            Assert.Equal("123456789", VSDCApiClientS.Instance.lastPIB);
        }
    }
}
