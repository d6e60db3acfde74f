using System;
using System.Linq;
using System.Threading;

namespace PRITAVEL.Singletons
{
    public class TaxRetesS
    {
        private static TaxRetesS instance = new TaxRetesS();
        public static TaxRetesS Ins
        {
            get
            {
                return instance;
            }
        }

        public bool supportsZeroTax = true;
        public float nTax = 10f;
        public float tax1 = 20f;
        public float tax2 = 10f;
        public float tax3 = 0f;

        /// <summary>
        /// Runs on a background thread by default so the caller is not blocked; pass sync true when
        /// the rates must be loaded before continuing.
        /// </summary>
        public void GetTaxRatesFromLPFR(bool sync = false)
        {
            if(sync)
            {
                GetTaxRatesFromLPFR_();
                return;
            }

            // IsBackground lets the process exit without waiting for this request.
            new Thread(GetTaxRatesFromLPFR_)
            {
                IsBackground = true,
                Name = "Get tax rates from LPFR"
            }.Start();
        }

        private void GetTaxRatesFromLPFR_()
        {
            string rates;
            APIClientS.Ins.lpfr_taxrates(out rates);

            try
            {
                // Any parse or conversion failure is swallowed, leaving the remaining rates at
                // their previous values; fields assigned before the failure stay updated.
                dynamic result = Newtonsoft.Json.JsonConvert.DeserializeObject(rates);

                tax1 = (result == null) ? "" : result.rate1;
                tax2 = (result == null) ? "" : result.rate2;
                tax3 = (result == null) ? "" : result.rate3;
                nTax = (result == null) ? "" : result.nrate;
                supportsZeroTax = (result == null) ? "" : result.zeroRate;
            }
            catch (Exception)
            {
            }
        }
    }
}
