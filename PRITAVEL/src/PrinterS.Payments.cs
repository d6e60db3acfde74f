/*
 * Writes the payment section of a receipt into a StringBuilder. Each entry of req.payment gets one
 * labelled line, or two for the "other" type, chosen by its type name or numeric code. Every
 * amount is added to a total returned through the out parameter. Advance-paid and advance-tax
 * lines follow when an advance exists. Line layout comes from FR and FL with CHARS_PER_LINE, and
 * amounts are formatted by the Algs singleton.
 */
using System.Text;

namespace PRITAVEL
{
    internal partial class PrinterS
    {
        public void GetJournalPaymentLines(StringBuilder sb, dynamic req, out float ukupnoPlaceno, float advancePaid, float advanceTax, int language)
        {
            PRITAVEL.Singletons.Algs a = PRITAVEL.Singletons.Algs.Instance;

            // The out parameter must be assigned, and the sum starts here.
            ukupnoPlaceno = 0;
            for (int l = 0; l < req.payment.Count; l++)
            {
                dynamic payment = req.payment[l];
                // Lowercasing lets names match in any case, and numeric codes such as 2 compare as
                // text; a type matching no branch prints nothing.
                string text = payment.paymentType.ToString().ToLower();

                float iznos = (float)payment.amount;
                // Added before the type is checked, so zero cash or unknown types still count:
                // cash 0 plus card 500 gives 500 with only the card line printed.
                ukupnoPlaceno += iznos;

                if (text.Equals("cash") || text.Equals("1"))
                {
                    // Only cash is skipped when not positive; other types print even a zero
                    // amount.
                    if (iznos > 0)
                    {
                        sb.AppendLine(FR("Готовина: ", a.FormatFloatDecimals(iznos), CHARS_PER_LINE, language));
                    }
                }
                else if (text.Equals("card") || text.Equals("2"))
                {
                    sb.AppendLine(FR("Картица: ", a.FormatFloatDecimals(iznos), CHARS_PER_LINE, language));
                }
                else if (text.Equals("check") || text.Equals("3"))
                {
                    sb.AppendLine(FR("Чек: ", a.FormatFloatDecimals(iznos), CHARS_PER_LINE, language));
                }
                else if (text.Equals("voucher") || text.Equals("5"))
                {
                    sb.AppendLine(FR("Ваучер: ", a.FormatFloatDecimals(iznos), CHARS_PER_LINE, language));
                }
                else if (text.Equals("wiretransfer") || text.Equals("4"))
                {
                    sb.AppendLine(FR("Пренос на рачун: ", a.FormatFloatDecimals(iznos), CHARS_PER_LINE, language));
                }
                else if (text.Equals("mobilemoney") || text.Equals("6"))
                {
                    sb.AppendLine(FR("Инстант плаћање: ", a.FormatFloatDecimals(iznos), CHARS_PER_LINE, language));
                }
                else if (text.Equals("other") || text.Equals("0"))
                {
                    // Here the label and the amount go on separate lines, with the amount on the
                    // next line via FL.
                    sb.AppendLine(FR("Друго безготовинско плаћање:", "", CHARS_PER_LINE, language));
                    sb.AppendLine(FL(a.FormatFloatDecimals(iznos), CHARS_PER_LINE, language));
                }
            }

            // These lines pass 0 instead of the language argument, and the advance amounts are not
            // added to the total.
            if (advancePaid > 0)
            {
                // Ispiši pun iznos SAMO UKOLIKO je bilo uplaćeno avansom
                sb.AppendLine(FR("Плаћено авансом", a.FormatFloatDecimals(advancePaid), CHARS_PER_LINE, 0));

                // Ispiši PDV iznos SAMO UKOLIKO je bilo uplaćeno avansom
                sb.AppendLine(FR("ПДВ на аванс", a.FormatFloatDecimals(advanceTax), CHARS_PER_LINE, 0));
            }
        }
    }
}
