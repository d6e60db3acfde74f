/*
 * Adds up the amount of every entry in the invoice's taxItems list as a float, giving 0 when the
 * list is empty.
 */
namespace PRITAVEL
{
    internal partial class PrinterS
    {
        private float GetUkupanIznosPoreza(dynamic invoice)
        {
            float total = 0;

            for (int i = 0; i < invoice.taxItems.Count; i++)
            {
                // Each amount is turned into text and parsed with the current culture, so its
                // decimal separator must match that culture.
                total += float.Parse(invoice.taxItems[i].amount.ToString());
            }

            return total;
        }
    }
}
