/*
 * Starting tax-rate values for TaxRatesS, with zero tax supported.
 */
namespace PRITAVEL.Singletons
{
    internal partial class TaxRatesS
    {
        public bool supportsZeroTax = true;
        public float nTax = 10f;
        public float tax1 = 20f;
        public float tax2 = 10f;
        public float tax3 = 0f;
    }
}
