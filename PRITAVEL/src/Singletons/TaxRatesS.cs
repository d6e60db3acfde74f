/*
 * Keeps one shared set of tax rates for the process and computes tax amounts from it. The instance
 * is built on first use and loads taxrates.json, falling back to taxrates_bak.json.
 * GetTaxRatesFromLPFR replaces the rates with those from a status response and rewrites both
 * files. calcPorez looks up each label's category type and rate in currentTaxRate, reorders them
 * through sortAndSumTaxOnNetRates, and then adds up a tax amount for each label.
 */
using System;
using System.Collections.Generic;
using System.IO;

using PRITAVEL.VPFR;

using Newtonsoft.Json;

namespace PRITAVEL.Singletons
{
    internal partial class TaxRatesS
    {
        private static readonly object slock = new object();
        private static TaxRatesS instance = null;
        /// <summary>
        /// The null check runs again inside the lock, so two threads that both see null still build
        /// only one instance.
        /// </summary>
        public static TaxRatesS Ins
        {
            get
            {
                if (instance == null)
                {
                    lock (slock)
                    {
                        if (instance == null)
                        {
                            instance = new TaxRatesS();
                        }
                    }
                }

                return instance;
            }
        }
        /// <summary>
        /// Stays null when neither file could be read and no refresh has succeeded. calcPorez reads
        /// it without a null check.
        /// </summary>
        public TaxRate currentTaxRate;

        private TaxRatesS()
        {
            AutoInit();
        }

        /// <summary>
        /// If the main file holds JSON null, reading taxCategories throws and the catch leaves ret
        /// false. The backup's categories are not checked, and its errors are ignored.
        /// </summary>
        private void AutoInit()
        {
            var ret = false;

            try
            {
                var fl = FileS.GetAppBaseDir() + "\\data\\taxrates.json";
                if (System.IO.File.Exists(fl))
                {
                    // ret turns true only once the main file has loaded with tax categories, so
                    // the backup is also read when the main file is empty or corrupt.

                    var fileContents = FileS.ReadAllText(fl);
                    currentTaxRate = JsonConvert.DeserializeObject<TaxRate>(fileContents);
                    if (currentTaxRate.taxCategories.Count > 0)
                    {
                        ret = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            if (!ret)
            {
                try
                {
                    var fl = FileS.GetAppBaseDir() + "\\data\\taxrates_bak.json";
                    if (System.IO.File.Exists(fl))
                    {
                        var fileContents = FileS.ReadAllText(fl);
                        currentTaxRate = JsonConvert.DeserializeObject<TaxRate>(fileContents);
                    }

                }
                catch (Exception)
                {
                }

            }
        }

        /// <summary>
        /// Is true even when the loaded rates have zero categories, for example when the main file
        /// is empty and no backup exists.
        /// </summary>
        public bool HasTaxRates
        {
            get
            {
                return currentTaxRate != null;
            }
        }

        /// <summary>
        /// Returns false on any exception. If the status call succeeds but has no currentTaxRates,
        /// it returns true and leaves the rates and files unchanged.
        /// </summary>
        public bool GetTaxRatesFromLPFR(bool lpfr = true)
        {
            try
            {
                bool ret = false;
                string response = "";
                if(lpfr)
                    ret = APIClientS.Ins.lpfr_status(out response);
                else
                    ret = VSDCApiClientS.Instance.VSDC_Status(out response);

                dynamic r = JsonConvert.DeserializeObject(response);
                // When ret is false the && stops here, so a failed call's response is never
                // searched for currentTaxRates.
                if (ret && r.currentTaxRates != null)
                {
                    TaxRate tr = new TaxRate();
                    tr.validFrom = r.currentTaxRates.validFrom;
                    tr.groupId = r.currentTaxRates.groupId;
                    tr.taxCategories.Clear();

                    foreach (dynamic dtc in r.currentTaxRates.taxCategories)
                    {
                        TaxCategory tc = new TaxCategory();
                        tc.name = dtc.name;
                        tc.categoryType = dtc.categoryType;
                        tc.orderId = dtc.orderId;
                        tr.taxCategories.Add(tc);

                        foreach (dynamic dtr in dtc.taxRates)
                        {
                            TaxRateSub trs = new TaxRateSub();
                            trs.label = dtr.label;
                            trs.rate = dtr.rate;
                            tc.taxRates.Add(trs);
                        }
                    }
                    currentTaxRate = tr;
                    // Both files get the same content, so a later start can fall back to the
                    // backup and load the same rates.
                    File.WriteAllText(FileS.GetAppBaseDir() + "\\data\\taxrates.json", JsonConvert.SerializeObject(currentTaxRate));
                    File.WriteAllText(FileS.GetAppBaseDir() + "\\data\\taxrates_bak.json", JsonConvert.SerializeObject(currentTaxRate));

                    return true;
                }
                return ret;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// The labels list passed in is reordered in place. Example: iznos 130, kolicina 2, labels
        /// of type 0 at rate 20 and type 2 at rate 5. After the sort the type 2 label gives 5*2=10,
        /// and the type 0 label gives (130-10)*20/(100+20)=20, so the result is 30.
        /// </summary>
        public float calcPorez(float iznos, float kolicina, List<string> labels)
        {
            List<float> taxOnNetRates = new List<float>();
            List<int> cats = new List<int>();
            
            for (int i = 0; i < labels.Count; i++)
            {
                cats.Add(currentTaxRate.GetTaxCategoryForLabel(labels[i]).categoryType);
                taxOnNetRates.Add(currentTaxRate.GetTaxRateSubForLabel(labels[i]).rate);
            }

            // The sort puts higher category types first, so the type 2 and type 1 amounts are
            // already summed when the later labels subtract them.
            sortAndSumTaxOnNetRates(labels, taxOnNetRates, cats, out float taxOnNetRatesSum);

            float fixedTaxSum = 0;
            float finalPDV_amount = 0;
            float labelTax = 0;
            float porez_pdvPoSvakojTaksi = 0;

            for (int j = 0; j < labels.Count; j++)
            {
                var pdvTaxPercentage = taxOnNetRates[j];

                var categoryType = cats[j];

                // A type 1 label always uses a factor of 2/102 and ignores its own rate. For
                // example, iznos 102 with nothing fixed before it gives 2.
                if (categoryType == 2)
                {
                    labelTax = pdvTaxPercentage * kolicina;
                    fixedTaxSum += labelTax;
                }
                else if (categoryType == 1)
                {
                    labelTax = (iznos - fixedTaxSum) * 2f / 102f;
                    porez_pdvPoSvakojTaksi += labelTax;
                }
                else
                    labelTax = (iznos - fixedTaxSum - porez_pdvPoSvakojTaksi) * pdvTaxPercentage / (100 + taxOnNetRatesSum);

                finalPDV_amount += labelTax;
            }
            return finalPDV_amount;
        }
        /// <summary>
        /// A bubble sort, descending by category type, that stops after a pass with no swaps. All
        /// three lists are swapped together so each index keeps its label, rate and type aligned.
        /// </summary>
        private void sortAndSumTaxOnNetRates(List <string> labels, List <float> rates, List <int> cats, out float taxOnNetRatesSum)
        {
            for (int j = 1; j < labels.Count; j++)
            {
                bool zamenjeno = false;
                for (int k = 1; k < labels.Count; k++)
                {
                    if (cats[k] > cats[k - 1])
                    {
                        int dodatkaTaksaTmp = cats[k];
                        cats[k] = cats[k - 1];
                        cats[k - 1] = dodatkaTaksaTmp;

                        string taksaSlovoTMP = labels[k];
                        labels[k] = labels[k - 1];
                        labels[k - 1] = taksaSlovoTMP;

                        float vrijednostTaksiTmp = rates[k];
                        rates[k] = rates[k - 1];
                        rates[k - 1] = vrijednostTaksiTmp;

                        zamenjeno = true;
                    }
                }
                if (!zamenjeno)
                {
                    break;
                }
            }

            // Only type 0 rates go into the divisor sum. Types other than 0, 1 and 2 still use the
            // last formula but add nothing to this sum.
            taxOnNetRatesSum = 0;
            for (int l = 0; l < labels.Count; l++)
            {
                if (cats[l] == 0)
                    taxOnNetRatesSum += rates[l];
            }
        }

    }
}
