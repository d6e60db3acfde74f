// The invoice path behind the licence check, in this process: the licence stand-in refuses every
// licence, so these call ProcessInvoiceS and RestS.GetInvoiceRequestRAW directly, with the
// database in this test's folder and an LPFR stand-in whose PIN is already entered.
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using PRITAVEL;
using PRITAVEL.Data;
using PRITAVEL.Singletons;
using PRITAVEL.VPFR;
using Xunit;

namespace ESIR.Tests
{
    public sealed class InvoicePathFixture : IDisposable
    {
        readonly Process lpfr;

        public InvoicePathFixture()
        {
            lpfr = Hosts.StandIn("FiscalApi", "--role lpfr --pin " + EsirProcess.Pin, out int port);
            string url = "http://127.0.0.1:" + port + "/api/v3";
            try
            {
                using (var c = new HttpClient())
                    Assert.Contains("0100", c.PostAsync(url + "/pin", new StringContent(EsirProcess.Pin, Encoding.ASCII, "application/json")).Result.Content.ReadAsStringAsync().Result);
                SettingsS.Ins.lpfrIP = url;
                APIClientS.Ins.Init();
                FileS.HideImportantFolders();
                DatabaseSQLiteS.Ins.Init();
                // The stand-in counts receipts from 1 again, so receipts of earlier runs go.
                Execute("delete from racun_s; delete from racun_z;");
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        /// <summary>Runs SQL on the ESIR's database file; returns the first column of the first row.</summary>
        public object Execute(string sql, string requestId = "")
        {
            using (var conn = new SQLiteConnection("Data Source=" + FileS.GetAppBaseDir() + "\\data\\database.db"))
            {
                conn.Open();
                var cmd = new SQLiteCommand(sql, conn);
                cmd.Parameters.AddWithValue("@id", requestId);
                return cmd.ExecuteScalar();
            }
        }

        public void Dispose() => Hosts.Stop(lpfr);
    }

    public class RestApiInvoicePathTests : IClassFixture<InvoicePathFixture>
    {
        readonly InvoicePathFixture db;

        public RestApiInvoicePathTests(InvoicePathFixture db) { this.db = db; }

        [Fact]
        public void Invoice_IsSignedStoredAndInTheCutOffReport()
        {
            string requestId = "req-" + Guid.NewGuid().ToString("N");
            // No cashier in the request: the selected one signs.
            DatabaseSQLiteS.Ins.currentCahsier = "Mika";
            string invoice = "{\"invoiceType\":\"Normal\",\"transactionType\":\"Sale\",\"items\":[{\"name\":\"Hleb\",\"quantity\":2,\"unitPrice\":60," +
                "\"labels\":[\"Ђ\"],\"totalAmount\":120}],\"payment\":[{\"amount\":120,\"paymentType\":\"Cash\"}]}";

            Assert.True(ProcessInvoiceS.Ins.ProcessInvoice(invoice, requestId, false, 0, 0, 0, "", 0, 0, null, out string reply), reply);
            Assert.Contains("signature", reply);
            Assert.Equal(reply, FileS.LoadFromJidDir(requestId, out bool saved).TrimEnd());
            Assert.Equal("Mika NORMAL SALE 120", db.Execute("select kasir || ' ' || pfr_vrsta_racuna || ' ' || pfr_vrsta_transakcije || ' ' || cast(uplata_kes as int) from racun_z where request_id = @id", requestId));
            Assert.Equal(1L, db.Execute("select count(*) from racun_s s join racun_z z on s.pfr_broj_racuna = z.pfr_broj_racuna where z.request_id = @id and s.naziv_robe = 'Hleb'", requestId));

            string report = DatabaseSQLiteS.Ins.GetPresekStanjaDnevniIzvestajForPrint("");
            Assert.Contains("PRESEK STANJA", report);
            Assert.Contains("Mika", report);
            Assert.Matches(@"Gotovina: +120,00", report);
        }

        [Fact]
        public void ArticleTransaction_WithAnUnknownArticle_IsRefused()
        {
            var request = new ArtiklTransactionRequest
            {
                invoiceType = "Normal",
                transactionType = "Sale",
                items = new[] { new Item { sifra_robe = "NEMA-" + Guid.NewGuid().ToString("N"), kolicina = 1, tax_labels = new[] { "Ђ" } } },
                uplata_kes = 60
            };
            Assert.Equal("", RestS.Ins.GetInvoiceRequestRAW(request, out var artikli));
            Assert.Empty(artikli);
        }

        [Fact]
        public void Invoice_SignedByVsdc_IsStored()
        {
            // Both stand-ins count receipts from 1, and racun_z is keyed by that counter.
            Process vsdc = Hosts.StandIn("FiscalApi", "--role vsdc", out int port);
            try
            {
                db.Execute("delete from racun_s; delete from racun_z;");
                Hosts.MakeCertificate(Path.Combine(FileS.GetAppBaseDir(), "data", "pfx"), "vsdc.pfx", "tajna");
                // SetVSDCSettings shows the VPFR state on the main window.
                Ui.Run(() => Assert.NotEqual(IntPtr.Zero, new MainForm().Handle));
                Assert.True(VSDCApiClientS.Instance.SetVSDCSettings(new VSDCConfig { pfxName = "vsdc.pfx", pfxPassword = "tajna", PAC = "PAC123", vsdcUrl = "http://127.0.0.1:" + port + "/api/v3" }));
                string requestId = "vsdc-" + Guid.NewGuid().ToString("N");
                string invoice = "{\"invoiceType\":\"Normal\",\"transactionType\":\"Sale\",\"cashier\":\"Laza\",\"items\":[{\"name\":\"Mleko\",\"quantity\":1,\"unitPrice\":110," +
                    "\"labels\":[\"Е\"],\"totalAmount\":110}],\"payment\":[{\"amount\":110,\"paymentType\":2}]}";

                Assert.True(ProcessInvoiceS.Ins.ProcessInvoice(invoice, requestId, true, 0, 0, 0, "", 0, 0, null, out string reply), reply);
                Assert.Contains("signature", reply);
                Assert.Equal("Laza 110", db.Execute("select kasir || ' ' || cast(uplata_kartica as int) from racun_z where request_id = @id", requestId));
            }
            finally
            {
                Hosts.Stop(vsdc);
                db.Execute("delete from racun_s; delete from racun_z;");
            }
        }
    }
}
