/*
 * Builds fixed-width receipt text by repeating a character or centring a string to CHARS_PER_LINE,
 * and tests the request's invoice and transaction types.
 */
using System;
using System.Text;

namespace PRITAVEL
{
    partial class PrinterS
    {
        private bool ShowOpcionoPoljeKupca(dynamic req)
        {
            dynamic invoiceType = req.invoiceType.ToString().ToLower();
            dynamic transactionType = req.transactionType.ToString().ToLower();

            // True only for a normal sale; each type may arrive as the code "0" or its name,
            // compared after lowercasing.
            return (invoiceType.Equals("0") || invoiceType.Equals("normal")) && (transactionType.Equals("0") || transactionType.Equals("sale"));
        }

        private string GetSeparatorLine(char ch)
        {
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < CHARS_PER_LINE; i++)
            {
                str.Append(ch);
            }
            return str.ToString();
        }


        private static String FillToEnd(String s, char fill)
        {
            StringBuilder str = new StringBuilder();
            int missing = CHARS_PER_LINE - s.Length;
            // An odd gap puts the extra fill on the right, e.g. missing 5 gives left 2, right 3; a
            // string longer than the line gives negative counts, so it returns unpadded.
            int left = (int)Math.Floor((float)missing / 2);
            int right = (int)Math.Ceiling((float)missing / 2);

            for (int i = 0; i < left; i++)
            {
                str.Append(fill);
            }
            str.Append(s);
            for (int i = 0; i < right; i++)
            {
                str.Append(fill);
            }
            return str.ToString();
        }
    }
}
