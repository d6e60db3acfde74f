// The invoice JSON that POST /esir/artiklTransakcija/ builds from its articles, with the database of
// InvoicePathFixture.
using System.Globalization;
using System.Threading;
using Newtonsoft.Json.Linq;
using PRITAVEL;
using PRITAVEL.Data;
using PRITAVEL.Singletons;
using Xunit;

namespace ESIR.Tests
{
    public class InvoiceRequestTests : IClassFixture<InvoicePathFixture>
    {
        /// <summary>
        /// Takes the fixture only so its database is set up; nothing is kept.
        /// </summary>
        public InvoiceRequestTests(InvoicePathFixture db) { }

        [Fact]
        public void ArticleTransaction_UnderADecimalCommaCulture_WritesJsonNumbers()
        {
            // The request item carries no price, so the 12.5 unitPrice checked below must come
            // from this stored article.
            Assert.True(DatabaseSQLiteS.Ins.INSERT_Artikl(new Artikl { sifra_robe = "SIR-1", naziv_robe = "Sir", prod_cena = 12.5f }));
            var request = new ArtiklTransactionRequest
            {
                invoiceType = "Normal",
                transactionType = "Sale",
                items = new[] { new Item { sifra_robe = "SIR-1", naziv_robe = "Sir", kolicina = 1.5m, tax_labels = new[] { "Ђ" } } },
                uplata_kes = 18.75f
            };
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // sr-Latn-RS writes decimals with a comma, so a number formatted by the current
            // culture would come out as 18,75 and not parse as the JSON numbers checked below.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("sr-Latn-RS");
            try
            {
                JObject invoice = JObject.Parse(RestS.Ins.GetInvoiceRequestRAW(request, out _));
                Assert.Equal(1.5m, (decimal)invoice["items"][0]["quantity"]);
                Assert.Equal(12.5m, (decimal)invoice["items"][0]["unitPrice"]);
                // 1.5 × 12.5 = 18.75, the same as the cash payment uplata_kes.
                Assert.Equal(18.75m, (decimal)invoice["items"][0]["totalAmount"]);
                Assert.Equal(18.75m, (decimal)invoice["payment"][0]["amount"]);
            }
            finally
            {
                // Restores the thread culture even when an assertion throws, so later tests on
                // this thread are unaffected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
