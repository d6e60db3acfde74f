// The invoice path behind the licence check, in this process: the licence stand-in refuses every
// licence, so these call ProcessInvoiceS and RestS.GetInvoiceRequestRAW directly, with the
// database in this test's folder and an LPFR stand-in whose PIN is already entered.
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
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
                // The singletons are configured in place in this test process, so each test of the
                // class shares this LPFR address and this database.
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
            // Each call opens its own connection on the ESIR's database file. The using block
            // closes it, so no connection stays open between calls.
            using (var conn = new SQLiteConnection("Data Source=" + FileS.GetAppBaseDir() + "\\data\\database.db"))
            {
                conn.Open();
                var cmd = new SQLiteCommand(sql, conn);
                // @id is bound on every call, even when the SQL does not use it. Callers pass a
                // request id, a cashier name ("Ana") or a timestamp through it.
                cmd.Parameters.AddWithValue("@id", requestId);
                // Returns the first column of the first row, or null when no row comes back.
                // SQLite counts arrive as long, hence 1L in the asserts.
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Also reached from the constructor's catch block when setup fails.
        /// </summary>
        public void Dispose() => Hosts.Stop(lpfr);
    }

    /// <summary>
    /// The tests call the singletons (ProcessInvoiceS, DatabaseSQLiteS, TaxRatesS, SettingsS) in
    /// this process. The reports and HTTPS tests save any shared value they change and restore it
    /// in finally.
    /// </summary>
    public class RestApiInvoicePathTests : IClassFixture<InvoicePathFixture>
    {
        readonly InvoicePathFixture db;

        public RestApiInvoicePathTests(InvoicePathFixture db) { this.db = db; }

        [Fact]
        public void Invoice_IsSignedStoredAndInTheCutOffReport()
        {
            // A fresh id per run, so the stored row and the saved reply found below belong to this
            // invoice alone.
            string requestId = "req-" + Guid.NewGuid().ToString("N");
            // No cashier in the request: the selected one signs.
            DatabaseSQLiteS.Ins.currentCashier = "Mika";
            string invoice = "{\"invoiceType\":\"Normal\",\"transactionType\":\"Sale\",\"items\":[{\"name\":\"Hleb\",\"quantity\":2,\"unitPrice\":60," +
                "\"labels\":[\"Ђ\"],\"totalAmount\":120}],\"payment\":[{\"amount\":120,\"paymentType\":\"Cash\"}]}";

            Assert.True(ProcessInvoiceS.Ins.ProcessInvoice(invoice, requestId, false, 0, 0, 0, "", 0, 0, null, out string reply), reply);
            Assert.Contains("signature", reply);
            // The reply is also written under the request id, where /esir/proveraRacuna/ finds it.
            // TrimEnd lets the file end in a newline.
            Assert.Equal(reply, FileS.LoadFromJidDir(requestId, out bool saved).TrimEnd());
            // racun_z holds one row per invoice: the cashier, the types as upper-case names and
            // the cash paid. Concatenating them checks four columns in one query.
            Assert.Equal("Mika NORMAL SALE 120", db.Execute("select kasir || ' ' || pfr_vrsta_racuna || ' ' || pfr_vrsta_transakcije || ' ' || cast(uplata_kes as int) from racun_z where request_id = @id", requestId));
            Assert.Equal(1L, db.Execute("select count(*) from racun_s s join racun_z z on s.pfr_broj_racuna = z.pfr_broj_racuna where z.request_id = @id and s.naziv_robe = 'Hleb'", requestId));

            // An empty day asks for the cut-off since poslednjiPresek, as the reports test shows
            // by moving it.
            string report = DatabaseSQLiteS.Ins.GetPresekStanjaDnevniIzvestajForPrint("");
            Assert.Contains("PRESEK STANJA", report);
            Assert.Contains("Mika", report);
            // Assert.Matches takes a regex, so " +" absorbs any run of padding spaces between
            // label and amount.
            Assert.Matches(@"Gotovina: +120,00", report);
        }

        [Fact]
        public void Reports_CountTheirDayAndTypeOnce_PaymentsHoldTheTax_CsvKeepsItsColumns()
        {
            // The thread culture, the tax table and the last cut-off time are shared state. They
            // are saved here and restored in finally.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            TaxRate rates = TaxRatesS.Ins.currentTaxRate;
            DateTime presek = DatabaseSQLiteS.Ins.poslednjiPresek;
            // Builds an invoice and its signed reply by hand and stores them through InsertRacun,
            // without the LPFR. broj is both the total counter and the suffix of the request id
            // "r" + broj. datum is the sdcDateTime that decides the report day, and kes is the
            // cash payment.
            void Racun(int broj, string datum, string transakcija, string stavke, string porezi, float kes) =>
                DatabaseSQLiteS.Ins.InsertRacun(JObject.Parse("{\"invoiceType\":\"Normal\",\"transactionType\":\"" + transakcija + "\",\"cashier\":\"Ana\",\"items\":[" + stavke +
                    "],\"payment\":[{\"amount\":" + kes + ",\"paymentType\":\"Cash\"}]}"), JObject.Parse("{\"totalCounter\":" + broj + ",\"sdcDateTime\":\"" + datum + "\",\"taxItems\":[" + porezi + "]}"), "r" + broj, 0, 0);
            // Hleb is left open so each receipt adds its own totalAmount. Sol has no label and a
            // comma in its name, which the CSV has to quote.
            const string Hleb = "{\"name\":\"Hleb\",\"labels\":[\"Ђ\"],\"unitPrice\":60,\"totalAmount\":", Sol = "{\"name\":\"Sol, fina\",\"labels\":[],\"unitPrice\":12.5,\"totalAmount\":50}";
            try
            {
                // Empties the invoice and cash tables, then adds the cashier Ana through @id.
                // "insert or ignore" skips the row, rather than failing, when it conflicts with
                // one already there.
                db.Execute("delete from racun_s; delete from racun_z; delete from uplata_isplata; insert or ignore into kasir(ime, password) values(@id, '');", "Ana");
                // A cash-in of 999 dated 2020 lies outside the range 2024-03-04 to 2099-01-01
                // asked below. The CSV must therefore show "uplate: 100", not 1099.
                db.Execute("insert into uplata_isplata(datum_i_vreme, uplata, isplata) values(@id, 999, 0);", "2020-01-01 00:00:00");
                // A cash-in of 100 through the singleton, which the CSV below must count.
                DatabaseSQLiteS.Ins.InsertUplataIsplata(100, 0);
                // Receipt 1 on 5 March: Hleb 120 (Ђ), Mleko 110 (Е) and Sol 50 with no label, paid
                // 280 in cash. Taxes of 20 and 10 leave the net 280 − 30 = 250 that the day report
                // expects.
                Racun(1, "2024-03-05T10:00:00", "Sale", Hleb + "120}, {\"name\":\"Mleko\",\"labels\":[\"Е\"],\"unitPrice\":44,\"totalAmount\":110}, " + Sol,
                    "{\"label\":\"Ђ\",\"rate\":20,\"amount\":20}, {\"label\":\"Е\",\"rate\":10,\"amount\":10}", 280);
                // Receipt 2 on 6 March: Sol alone for 50, with no tax. It falls outside the 5
                // March day report, but it is the only receipt after the cut-off moved to 10:30
                // that day.
                Racun(2, "2024-03-06T09:00:00", "Sale", Sol, "", 50);
                // Receipt 3 on 4 March refunds one Hleb of 60, with tax 10. The refund CSVs
                // (second argument 1) return it.
                Racun(3, "2024-03-04T12:00:00", "Refund", Hleb + "60}", "{\"label\":\"Ђ\",\"rate\":20,\"amount\":10}", 60);
                TaxRatesS.Ins.currentTaxRate = JsonConvert.DeserializeObject<TaxRate>("{\"taxCategories\":[{\"taxRates\":[{\"label\":\"Ђ\",\"rate\":20},{\"label\":\"Е\",\"rate\":10}]}]}");
                // de-DE writes decimals with a comma, as the expected "+280,00" lines need. The
                // CSV numbers below still come with a point (2.5, 12.5).
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

                // The day report for 5 March counts receipt 1 alone: total 280, net 250, Ana 280
                // and cash 280. Neither the refund of the 4th nor the sale of the 6th gets in.
                string dan = DatabaseSQLiteS.Ins.GetPresekStanjaDnevniIzvestajForPrint("2024-03-05");
                foreach (string line in new[] { "Ukupan promet: +280,00", "Uk. promet bez poreza: +250,00", "Ana +280,00", "Gotovina: +280,00" })
                    Assert.Matches(line, dan);
                // With the last cut-off at 10:30 on 5 March, only receipt 2 (6 March, cash 50)
                // comes after it.
                DatabaseSQLiteS.Ins.poslednjiPresek = new DateTime(2024, 3, 5, 10, 30, 0);
                Assert.Matches("Gotovina: +50,00", DatabaseSQLiteS.Ins.GetPresekStanjaDnevniIzvestajForPrint(""));
                Assert.Matches("Ana +280,00", DatabaseSQLiteS.Ins.GetIzvestajPoKasirima("2024-03-05"));
                // The invoice gives Sol no quantity. The 4 equals totalAmount 50 over unitPrice
                // 12.5, and "\(\)" matches its empty label list.
                Assert.Matches(@"Sol, fina\(\) +4,00 +12,50", DatabaseSQLiteS.Ins.GetIzvestajPoArtiklima("2024-03-05"));

                // Sales from 4 March onward: cash 280 + 50 = 330, without the refund's 60. The
                // cash-in is 100 alone, from inside the range.
                string csvOne = DatabaseSQLiteS.Ins.GetCSVOne(0, 0, "2024-03-04", "2099-01-01");
                Assert.Contains("Keš, 330", csvOne);
                Assert.Contains("uplate: 100", csvOne);
                // Per-label sales from receipt 1: label, rate, gross and tax, that is Ђ 20/120/20
                // and Е 10/110/10.
                string sales = DatabaseSQLiteS.Ins.GetCSVZero(0, 0, "2024-03-04", "2099-01-01");
                Assert.Contains("Ђ, 20, 120, 20", sales);
                Assert.Contains("Е, 10, 110, 10", sales);
                // Refunds only: receipt 3's Ђ with rate 20, gross 60 and tax 10.
                Assert.Equal("Ђ, 20, 60, 10", DatabaseSQLiteS.Ins.GetCSVZero(0, 1, "2024-03-04", "2099-01-01").Trim());
                // The leading comma leaves the first column empty. Hleb's quantity 1 is 60 / 60.
                Assert.Equal(", Hleb, 1, 60", DatabaseSQLiteS.Ins.GetCSVTwo(0, 1, "2024-03-04", "2099-01-01").Trim());
                string items = DatabaseSQLiteS.Ins.GetCSVTwo(0, 0, "2024-03-04", "2099-01-01");
                // Mleko's 2.5 is 110 / 44. Sol appears in receipts 1 and 2, 4 + 4 = 8, quoted
                // because of its comma.
                Assert.Contains(", Mleko, 2.5, 44", items);
                Assert.Contains("\"Sol, fina\", 8, 12.5", items);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                TaxRatesS.Ins.currentTaxRate = rates;
                DatabaseSQLiteS.Ins.poslednjiPresek = presek;
                // Leaves the tables empty for the other tests of the class.
                db.Execute("delete from racun_s; delete from racun_z; delete from uplata_isplata;");
            }
        }

        [Fact]
        public void LpfrOverHttps_WithAnUntrustedCertificate_IsRefused()
        {
            // Makes lpfr.pfx, password tajna, in a fresh temp folder. Nothing adds it to a trust
            // store, so the ESIR's client should refuse the server that presents it.
            var cert = new X509Certificate2(Hosts.MakeCertificate(Path.Combine(Path.GetTempPath(), "esir-tls-" + Guid.NewGuid().ToString("N")), "lpfr.pfx", "tajna"), "tajna");
            // Port 0 lets the system pick a free port, read back from LocalEndpoint below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // A one-shot TLS server on its own thread: it accepts a single connection and, if the
            // handshake succeeds, answers 200 with "{}". A client that rejects the certificate
            // makes AuthenticateAsServer throw, and the exception is swallowed here.
            new Thread(() =>
            {
                try
                {
                    using (var tls = new SslStream(listener.AcceptTcpClient().GetStream()))
                    {
                        tls.AuthenticateAsServer(cert);
                        tls.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\n{}"));
                    }
                }
                catch (Exception) { }
            }).Start();
            string lpfrIP = SettingsS.Ins.lpfrIP;
            try
            {
                // A refused LPFR is shown on the main window.
                Ui.Run(() => Assert.NotEqual(IntPtr.Zero, new MainForm().Handle));
                // The https scheme sends the status call over TLS to the listener. lpfr_status
                // must return false, and response becomes the failure message.
                SettingsS.Ins.lpfrIP = "https://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/api/v3";
                Assert.False(APIClientS.Ins.lpfr_status(out string response), response);
            }
            finally
            {
                SettingsS.Ins.lpfrIP = lpfrIP;
                // Stopping the listener also ends a thread still blocked in AcceptTcpClient, whose
                // exception is caught there.
                listener.Stop();
            }
        }

        [Fact]
        public void ArticleTransaction_WithAnUnknownArticle_IsRefused()
        {
            // The article code is made unique per run, so no stored article can match it.
            var request = new ArtiklTransactionRequest
            {
                invoiceType = "Normal",
                transactionType = "Sale",
                items = new[] { new Item { sifra_robe = "NEMA-" + Guid.NewGuid().ToString("N"), kolicina = 1, tax_labels = new[] { "Ђ" } } },
                uplata_kes = 60
            };
            // An unknown article gives an empty request text and an empty list of found articles.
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
                // The pfx goes under data/pfx of the app folder, and SetVSDCSettings is given only
                // its name.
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
