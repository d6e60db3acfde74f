using System;
using System.Collections.Generic;
using System.Text;
using PRITAVEL.Data;
using PRITAVEL.Singletons;

namespace PRITAVEL
{
    partial class PrinterS
    {
        /// <summary>
        /// Builds the journal of a signed invoice, CHARS_PER_LINE columns a line; the last line is
        /// the closing line, which PrintReceipt prints below the QR code. Language 1 prints Latin.
        /// </summary>
        internal string GenerateJurnal(dynamic respJO, dynamic req, String advanceDT, int language, float advancePaid, float advanceTax, List<Artikl> artikli)
        {
            Algs a = Algs.Instance;
            StringBuilder sb = new StringBuilder();
            string transactionType = req.transactionType.ToString().ToLower();
            bool refund = transactionType.Equals("refund") || transactionType.Equals("1");
            float ukupno, placeno;

            if (!IsFiskalniRacun(req))
                sb.AppendLine(FillToEnd("ОВО НИЈЕ ФИСКАЛНИ РАЧУН", '='));

            // Long seller lines come back as several centred lines ending in a line break.
            foreach (string s in new string[] { respJO.tin.ToString(), respJO.businessName.ToString(), respJO.locationName.ToString(), respJO.address.ToString(), respJO.district.ToString() })
                sb.AppendLine(SingleLineStringToMultilineSpace(FillToEnd(s, ' '), true));
            sb.AppendLine(GetSeparatorLine('-'));

            sb.AppendLine(FR("Касир:", req.cashier.ToString(), CHARS_PER_LINE, language));
            if (req.buyerId != null)
                sb.AppendLine(FR("ИД купца:", req.buyerId.ToString(), CHARS_PER_LINE, language));
            if (ShowOpcionoPoljeKupca(req) && req.buyerCostCenterId != null)
                sb.AppendLine(FR("Опционо поље купца:", req.buyerCostCenterId.ToString(), CHARS_PER_LINE, language));
            sb.AppendLine(FR("ЕСИР број:", InfoS.Ins.ESIR_BROJ, CHARS_PER_LINE, language));
            sb.AppendLine(FR("ЕСИР време:", (String.IsNullOrEmpty(advanceDT) ? DateTime.Now : DateTime.Parse(advanceDT)).ToString("dd.MM.yyyy. HH:mm:ss"), CHARS_PER_LINE, language));

            sb.AppendLine(FillToEnd(GetJurnalTitleType(req), '-'));
            sb.AppendLine(FillToEnd("Артикли", ' '));
            sb.AppendLine(GetSeparatorLine('='));
            // Over AppendArtikl's columns: name 11, quantity 7, price 8, total.
            sb.AppendLine(FR("Назив      Кол.   Цена    Укупно", "", CHARS_PER_LINE, language));
            AppendArtikl(sb, req, out ukupno, refund, artikli);
            sb.AppendLine(GetSeparatorLine('-'));

            sb.AppendLine(FR(refund ? "Укупна рефундација:" : "Укупан износ:", a.FormatFloatDecimals(ukupno), CHARS_PER_LINE, language));
            GetJournalPaymentLines(sb, req, out placeno, advancePaid, advanceTax, language);
            if (!refund && placeno > ukupno)
                sb.AppendLine(FR("Повраћај:", a.FormatFloatDecimals(placeno - ukupno), CHARS_PER_LINE, language));
            sb.AppendLine(GetSeparatorLine('='));

            if (!IsFiskalniRacun(req))
            {
                sb.AppendLine(FillToEnd("ОВО НИЈЕ ФИСКАЛНИ РАЧУН", ' '));
                sb.AppendLine(GetSeparatorLine('-'));
            }
            // Columns: label 8, name 7, rate, tax amount at the right edge.
            sb.AppendLine(FR("Ознака  Име    Стопа", "Порез", CHARS_PER_LINE, language));
            for (int i = 0; i < respJO.taxItems.Count; i++)
            {
                dynamic taxItem = respJO.taxItems[i];
                sb.AppendLine(FR(FR(taxItem.label.ToString(), "", 8) + FR(taxItem.categoryName.ToString(), "", 7) + a.FormatFloatDecimals((float)taxItem.rate) + "%", a.FormatFloatDecimals((float)taxItem.amount), CHARS_PER_LINE, language));
            }
            sb.AppendLine(GetSeparatorLine('-'));
            sb.AppendLine(FR("Укупан износ пореза:", a.FormatFloatDecimals(GetUkupanIznosPoreza(respJO)), CHARS_PER_LINE, language));
            sb.AppendLine(GetSeparatorLine('='));

            sb.AppendLine(FR("ПФР време:", ((DateTime)respJO.sdcDateTime).ToString("dd.MM.yyyy. HH:mm:ss"), CHARS_PER_LINE, language));
            string brojRacuna = respJO.invoiceNumber.ToString();
            // A number that does not fit beside its label goes on its own line at the right.
            if (("ПФР број рачуна: " + brojRacuna).Length <= CHARS_PER_LINE)
                sb.AppendLine(FR("ПФР број рачуна:", brojRacuna, CHARS_PER_LINE, language));
            else
            {
                sb.AppendLine(FR("ПФР број рачуна:", "", CHARS_PER_LINE, language));
                sb.AppendLine(FL(brojRacuna, CHARS_PER_LINE, language));
            }
            sb.AppendLine(FR("Бројач рачуна:", respJO.invoiceCounter.ToString(), CHARS_PER_LINE, language));
            sb.AppendLine(GetSeparatorLine('='));

            sb.AppendLine(GetJurnal_KrajFiskalnogRacunaLinija(req));

            // Centred lines and item names are still Cyrillic here.
            return language == 1 ? a.ToLatin(sb.ToString()) : sb.ToString();
        }

        /// <summary>
        /// Only normal and advance invoices are fiscal receipts.
        /// </summary>
        internal bool IsFiskalniRacun(dynamic req)
        {
            var invoiceType = req.invoiceType.ToString().ToLower();
            // Invoice type may arrive as a numeric code or a name, so both forms of normal and
            // advance are accepted; ToLower makes the name match case-insensitive.
            return invoiceType.Equals("0") || invoiceType.Equals("4") || invoiceType.Equals("normal") || invoiceType.Equals("advance");
        }

        /// <summary>
        /// Left text, spaces, right text, width columns in all; nothing is cut when they are
        /// longer. Language 1 prints Latin.
        /// </summary>
        internal static string FR(string left, string right, int width, int language = 0)
        {
            if (language == 1)
            {
                left = Algs.Instance.ToLatin(left);
                right = Algs.Instance.ToLatin(right);
            }
            return left.PadRight(Math.Max(width - right.Length, 0)) + right;
        }

        /// <summary>
        /// Right-aligns s to width columns. Language 1 prints Latin.
        /// </summary>
        internal static string FL(string s, int width = CHARS_PER_LINE, int language = 0)
        {
            if (language == 1)
                s = Algs.Instance.ToLatin(s);
            return s.PadLeft(width);
        }
    }
}
