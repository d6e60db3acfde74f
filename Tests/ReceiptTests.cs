/*
 * Checks the journal text PrinterS builds from a signed fiscal reply and its request, plus one
 * real print to the PDF queue. Reply and Request are fixed JSON. Req copies Request with another
 * invoice and transaction type, and Jurnal passes both to GenerateJurnal in a given language.
 * Jurnal then splits the result into non-empty lines, which the tests match by regex, order and
 * width.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using PRITAVEL;
using Xunit;

namespace ESIR.Tests
{
    /// <summary>
    /// Sharing the CUPS collection with PrinterTests keeps this print test from overlapping theirs.
    /// </summary>
    [Collection("CUPS")]
    public class ReceiptTests
    {
        // A signed reply and its request: two items under Ђ 20% and Е 10%, paid in cash and by card.
        const string Reply = @"{""tin"":""123456789"",""businessName"":""ПРИМЕР ДОО"",""locationName"":""Пример продавница"",""address"":""Примерска 17Б"",""district"":""Крушевац"",
            ""signedBy"":""QD2XWKQN"",""totalCounter"":2233,""invoiceCounter"":""49/2233ПП"",""invoiceNumber"":""QD2XWKQN-QD2XWKQN-2233"",""sdcDateTime"":""2022-03-08T19:13:06"",
            ""verificationUrl"":""http://127.0.0.1/v/?vl=QD2XWKQN2233"",""totalAmount"":230,
            ""taxItems"":[{""label"":""Ђ"",""categoryName"":""ECAL"",""categoryType"":0,""rate"":20,""amount"":20},{""label"":""Е"",""categoryName"":""ECAL"",""categoryType"":0,""rate"":10,""amount"":10}]}";
        const string Request = @"{""invoiceType"":""Normal"",""transactionType"":""Sale"",""cashier"":""Петар"",""buyerId"":""10:123456789"",
            ""items"":[{""name"":""Хлеб"",""quantity"":2,""unitPrice"":60,""labels"":[""Ђ""],""totalAmount"":120},{""name"":""Млеко"",""quantity"":1,""unitPrice"":110,""labels"":[""Е""],""totalAmount"":110}],
            ""payment"":[{""amount"":150,""paymentType"":""Cash""},{""amount"":100,""paymentType"":""Card""}]}";

        static dynamic Req(string invoiceType, string transactionType)
        {
            // A fresh dynamic object per call, so setting the two types never changes what another
            // test sees.
            dynamic req = JsonConvert.DeserializeObject(Request);
            req.invoiceType = invoiceType;
            req.transactionType = transactionType;
            return req;
        }

        static string[] Jurnal(string invoiceType, string transactionType, int language = 0)
        {
            string text = PrinterS.Ins.GenerateJurnal(JsonConvert.DeserializeObject(Reply), Req(invoiceType, transactionType), "", language, 0, 0, null);
            // Splitting on CR and LF with empty entries removed drops blank lines, so indexes
            // count text lines only.
            return text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void NormalSale_ListsEverythingInOrder_AndEndsFiscal()
        {
            string[] lines = Jurnal("Normal", "Sale");

            int at = 0;
            // Items are 2 × 60 = 120 and 1 × 110 = 110, total 230. Payments are 150 cash + 100
            // card = 250, so change is 20. Tax is 20 + 10 = 30. Amounts use a decimal comma.
            foreach (string pattern in new[] {
                @"^ +123456789 +$", @"^ +ПРИМЕР ДОО +$", @"^ +Крушевац +$", @"^Касир: +Петар$", @"^ИД купца: +10:123456789$", @"^ЕСИР број: +1140/0\.1$",
                @"^-+Промет - Продаја-+$", @"^Хлеб\(Ђ\) +2,00 +60,00 +120,00$", @"^Млеко\(Е\) +1,00 +110,00 +110,00$",
                @"^Укупан износ: +230,00$", @"^Готовина: +150,00$", @"^Картица: +100,00$", @"^Повраћај: +20,00$",
                @"^Ђ +ECAL +20,00% +20,00$", @"^Е +ECAL +10,00% +10,00$", @"^Укупан износ пореза: +30,00$",
                @"^ПФР време: +08\.03\.2022\. 19:13:06$", @"^ПФР број рачуна: *$", @"^ +QD2XWKQN-QD2XWKQN-2233$", @"^Бројач рачуна: +49/2233ПП$" })
            {
                // Searching from at, and stepping past each match, forces every pattern onto a
                // later line than the previous one.
                at = Array.FindIndex(lines, at, l => Regex.IsMatch(l, pattern));
                Assert.True(at >= 0, "missing or out of order: " + pattern + "\n" + string.Join("\n", lines));
                at++;
            }
            Assert.Equal("=====КРАЈ ФИСКАЛНОГ РАЧУНА======", lines.Last());
            Assert.DoesNotContain(lines, l => l.Contains("ОВО НИЈЕ ФИСКАЛНИ РАЧУН"));
            // The fiscal end banner fills exactly 32 characters, the width no line may exceed.
            Assert.All(lines, l => Assert.True(l.Length <= 32, l));
        }

        [Fact]
        public void Proforma_SaysNotFiscal()
        {
            string[] lines = Jurnal("Proforma", "Sale");

            // A proforma opens and closes with the not-fiscal banner and also repeats it centred
            // in the body.
            Assert.Equal("====ОВО НИЈЕ ФИСКАЛНИ РАЧУН=====", lines.First());
            Assert.Contains("    ОВО НИЈЕ ФИСКАЛНИ РАЧУН     ", lines);
            Assert.Contains(lines, l => Regex.IsMatch(l, "^-+Предрачун - Продаја-+$"));
            Assert.Equal("====ОВО НИЈЕ ФИСКАЛНИ РАЧУН=====", lines.Last());
        }

        [Fact]
        public void Refund_InLatin_NegatesTotal()
        {
            string[] lines = Jurnal("Normal", "Refund", 1);

            // Language 1 prints Latin only; a refund shows 230 as -230 and prints no change line
            // although payments exceed the total.
            Assert.Contains(lines, l => Regex.IsMatch(l, "^Ukupna refundacija: +-230,00$"));
            Assert.DoesNotContain(lines, l => l.StartsWith("Povraćaj"));
            Assert.Equal("=====KRAJ FISKALNOG RAČUNA======", lines.Last());
            Assert.DoesNotContain(lines, l => Regex.IsMatch(l, "[\u0400-\u04FF]"));
        }

        [Fact]
        public void PaymentCodes4And5_AreWireTransferAndVoucher()
        {
            StringBuilder sb = new StringBuilder();
            float paid;
            // Numeric payment types 4 and 5 each get their own label, one line per payment in
            // array order.
            PrinterS.Ins.GetJournalPaymentLines(sb, JsonConvert.DeserializeObject(@"{""payment"":[{""amount"":100,""paymentType"":4},{""amount"":130,""paymentType"":5}]}"), out paid, 0, 0, 0);

            string[] lines = sb.ToString().Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Matches("^Пренос на рачун: +100,00$", lines[0]);
            Assert.Matches("^Ваучер: +130,00$", lines[1]);
        }

        [Fact]
        public void PrintReceipt_ToCupsQueue_MakesPdf()
        {
            SettingsS.Ins.printerName = "PDF";
            DateTime since = DateTime.UtcNow;

            // True from PrintReceipt alone is not enough; the PDF check confirms the job reached
            // the queue set above.
            Assert.True(PrinterS.Ins.PrintReceipt(JsonConvert.DeserializeObject(Reply), Req("Normal", "Sale"), "", 0, 0, 0, 0));
            PrinterTests.AssertNewPdf(since);
        }
    }
}
