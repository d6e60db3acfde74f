/*
 * Checks a dynamic request: true only for a copy invoice, code 2, on a refund, code 1.
 */
namespace PRITAVEL
{
    internal partial class PrinterS
    {
        private bool PotpisKupca(dynamic req)
		{
			// Lowercasing lets "Copy" or "REFUND" match too.
			dynamic invoiceType = req.invoiceType.ToString().ToLower();
			dynamic transactionType = req.transactionType.ToString().ToLower();
			
			return (invoiceType.Equals("2") || invoiceType.Equals("copy")) && (transactionType.Equals("1") || transactionType.Equals("refund"));
		}
    }
}
