/*
 * Builds a journal heading of the form "title - type" from a dynamic request's invoiceType and
 * transactionType, each accepted as either a numeric code or an English word.
 */
namespace PRITAVEL
{
    internal partial class PrinterS
    {
        public string GetJurnalTitleType(dynamic req)
        {
            // Lowercasing makes the word match case-insensitive, so "Proforma" and "PROFORMA" both
            // select the same title.
            var invoiceType = req.invoiceType.ToString().ToLower();
            var transactionType = req.transactionType.ToString().ToLower();

            // These empty defaults survive when no branch matches, e.g. invoiceType "7" with
            // transactionType "refund" yields " - Рефундација".
            string title = "";
            string type = "";

            if (invoiceType.Equals("1") || invoiceType.Equals("proforma"))
            {
                title = "Предрачун";
            }
            else if (invoiceType.Equals("2") || invoiceType.Equals("copy"))
            {
                title = "Копија";
            }
            else if (invoiceType.Equals("3") || invoiceType.Equals("training"))
            {
                title = "Обука";
            }
            else if (invoiceType.Equals("4") || invoiceType.Equals("advance"))
            {
                title = "Аванс";
            }
            else if (invoiceType.Equals("0") || invoiceType.Equals("normal"))
            {
                title = "Промет";
            }

            if (transactionType.Equals("0") || transactionType.Equals("sale"))
            {
                type = "Продаја";
            }
            else if (transactionType.Equals("1") || transactionType.Equals("refund"))
            {
                type = "Рефундација";
            }

            // The separator is added even when both parts are empty, giving " - ".
            return title + " - " + type;
        }
    }
}
