// The ESIR HTTP API through HTTP to the running program (EsirProcess).
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using Xunit;

namespace ESIR.Tests
{
    /// <summary>
    /// Puts the class in the xUnit collection "Esir", whose fixture supplies the running
    /// EsirProcess. Tests of one collection do not run in parallel.
    /// </summary>
    [Collection("Esir")]
    public class RestApiTests
    {
        /// <summary>
        /// A range wide enough to take every record, for the summary and delete endpoints.
        /// </summary>
        const string AllDays = "od=2000-01-01&do=2100-01-01";
        readonly EsirProcess esir;

        public RestApiTests(EsirProcess esir) { this.esir = esir; }

        [Fact]
        public void LpfrStatusAndPin_ArePassedThrough()
        {
            Assert.Equal((200, "OK"), esir.Get("/esir/attention/"));
            var status = esir.Get("/esir/status/");
            Assert.Equal(200, status.Status);
            Assert.Contains("isPinRequired", status.Body);
            // The PIN is passed through to the LPFR, and the reply must hold "0100", as in the
            // invoice-path fixture's direct call.
            Assert.Contains("0100", esir.Post("/esir/pin/", EsirProcess.Pin).Body);
        }

        [Fact]
        public void PresekStanja_AnswersTheCutOffReport_DailyReportsNeedADay()
        {
            var report = esir.Get("/esir/presekStanja/");
            Assert.Equal(200, report.Status);
            Assert.Contains("PRESEK STANJA", report.Body);
            // The per-cashier cut-off asked without a day is a bad request.
            Assert.Equal(400, esir.Get("/esir/kasiriPresekStanja/").Status);
        }

        [Fact]
        public void Articles_AreAddedImportedAndListed()
        {
            Assert.Equal((200, "OK"), esir.Post("/esir/dodajArtikl/", "{\"sifra_robe\":\"A1\",\"naziv_robe\":\"Hleb\",\"gtin\":\"860\",\"jed_mere\":\"kom\",\"prod_cena\":60}"));
            // uvozArtikala answers the number of articles imported, 2 here.
            Assert.Equal((200, "2"), esir.Post("/esir/uvozArtikala/",
                "[{\"sifra_robe\":\"A2\",\"naziv_robe\":\"Mleko\",\"jed_mere\":\"l\",\"prod_cena\":120},{\"sifra_robe\":\"A3\",\"naziv_robe\":\"Jaja\",\"jed_mere\":\"kom\",\"prod_cena\":25}]"));
            string list = esir.Get("/esir/listaArtikala/").Body;
            foreach (string name in new[] { "Hleb", "Mleko", "Jaja" })
                Assert.Contains("\"naziv_robe\":\"" + name + "\"", list);
        }

        [Fact]
        public void Cashier_IsAddedAndSelected_WrongPasswordRefused()
        {
            Assert.Equal((200, "OK"), esir.Post("/esir/addCashier/", "{\"ime\":\"Pera\",\"password\":\"tajna\"}"));
            Assert.Equal((200, "OK"), esir.Post("/esir/selectCashier/", "{\"ime\":\"Pera\",\"password\":\"tajna\"}"));
            // A wrong password for an existing cashier answers 404.
            Assert.Equal(404, esir.Post("/esir/selectCashier/", "{\"ime\":\"Pera\",\"password\":\"pogresna\"}").Status);
        }

        [Fact]
        public void CashInAndOut_AreSummedThenDeleted()
        {
            string summary = "/esir/summary/?csv=1&tipRacuna=0&tipTransakcije=0&" + AllDays;
            Assert.Equal((200, "OK"), esir.Post("/esir/uplata/?iznos=100"));
            Assert.Equal((200, "OK"), esir.Post("/esir/isplata/?iznos=40"));
            string before = esir.Get(summary).Body;
            Assert.Contains("uplate: 100", before);
            Assert.Contains("isplate: 40", before);
            // brisi over the full range deletes the cash rows, so the sum falls back to 0.
            Assert.Equal((200, "OK"), esir.Post("/esir/brisi/?" + AllDays));
            Assert.Contains("uplate: 0", esir.Get(summary).Body);
        }

        [Fact]
        public void Summary_AnswersTheItemCsv()
        {
            // csv=2 selects the item CSV; with no invoice signed through this process it is empty.
            var csv = esir.Get("/esir/summary/?csv=2&tipRacuna=0&tipTransakcije=0&" + AllDays);
            Assert.Equal(200, csv.Status);
            Assert.Equal("", csv.Body);
        }

        [Fact]
        public void PrintText_IsAccepted()
        {
            Assert.Equal((200, "OK"), esir.Post("/esir/printText/", "Probni tekst\r\nПроба"));
        }

        [Fact]
        public void PfxFiles_AreSetListedAndDeleted()
        {
            // The raw body is stored under data/pfx byte for byte, including 0xff and a zero byte,
            // as the ReadAllBytes check below shows.
            Assert.Equal((200, "OK"), esir.Call("POST", "/vpfr/v1/setpfxfile/?name=a.pfx", new ByteArrayContent(new byte[] { 0x30, 0x82, 0xff, 0 })));
            Assert.Equal((200, "OK"), esir.Post("/vpfr/v1/setpfxfile/?name=b.pfx", "b"));
            Assert.Equal(new byte[] { 0x30, 0x82, 0xff, 0 }, File.ReadAllBytes(Path.Combine(esir.Dir, "data", "pfx", "a.pfx")));
            string list = esir.Get("/vpfr/v1/listpfxfiles/").Body;
            Assert.Contains("\"a.pfx\"", list);
            Assert.Contains("\"b.pfx\"", list);

            Assert.Equal((200, "OK"), esir.Post("/vpfr/v1/deletepfxfile/?name=a.pfx"));
            // Deleting a name that is already gone answers 404.
            Assert.Equal(404, esir.Post("/vpfr/v1/deletepfxfile/?name=a.pfx").Status);
            Assert.Equal((200, "OK"), esir.Post("/vpfr/v1/deleteallpfxfiles/"));
            Assert.Equal((200, "[]"), esir.Get("/vpfr/v1/listpfxfiles/"));
        }

        [Fact]
        public void Racun_IsRefusedWithoutLicence()
        {
            // Without a licence the status is 403, and the JSON body repeats it as r_code.
            var r = esir.Post("/esir/racun/", "{\"invoiceType\":\"Normal\",\"transactionType\":\"Sale\"}");
            Assert.Equal(403, r.Status);
            Assert.Contains("\"r_code\":403", r.Body);
        }

        [Fact]
        public void VpfrSettings_WithAnOpensslCertificate_ReachVsdc_WrongPasswordRefused()
        {
            Process vsdc = Hosts.StandIn("FiscalApi", "--role vsdc", out int port);
            string dir = Path.Combine(esir.Dir, "cert");
            try
            {
                var pfx = new ByteArrayContent(File.ReadAllBytes(Hosts.MakeCertificate(dir, "vsdc.pfx", "tajna")));
                Assert.Equal((200, "OK"), esir.Call("POST", "/vpfr/v1/setpfxfile/?name=vsdc.pfx", pfx));
                string settings = "{\"pfxName\":\"vsdc.pfx\",\"PAC\":\"PAC123\",\"vsdcUrl\":\"http://127.0.0.1:" + port + "/api/v3\",\"pfxPassword\":";
                // A wrong pfx password is refused with 400, and the right one is accepted.
                Assert.Equal(400, esir.Post("/vpfr/v1/settings/", settings + "\"pogresna\"}").Status);
                Assert.Equal((200, "OK"), esir.Post("/vpfr/v1/settings/", settings + "\"tajna\"}"));
                Assert.Contains("VSDC stand-in", esir.Get("/vpfr/v1/status/").Body);
                // Invoices through the VPFR are still refused without a licence.
                Assert.Equal(403, esir.Post("/vpfr/v1/invoices/", "{}").Status);
            }
            finally
            {
                Hosts.Stop(vsdc);
            }
        }
    }
}
