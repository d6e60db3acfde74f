/*
 * Holds one tax rate group as categories, each with labelled rates, and finds a category or a
 * single rate by its label. Both lookups scan categories and rates in list order and return the
 * first match. They first compare labels exactly, then compare again after passing both sides
 * through Algs.Instance.ToLatin. They return null when neither pass matches.
 */
using System.Collections.Generic;

namespace PRITAVEL.Singletons
{
    public class TaxRateSub
    {
        public float rate;
        public string label;
    }

    public class TaxCategory
    {
        public string name;
        public int categoryType;
        public int orderId;

        public List<TaxRateSub> taxRates = new List<TaxRateSub>();
    }

    internal class TaxRate
    {
        public string validFrom = "";
        public int groupId = -1;
        public List<TaxCategory> taxCategories = new List<TaxCategory>();

        public TaxCategory GetTaxCategoryForLabel(string label)
        {
            // prvo gledam blokadu po ćiriličnom labelu
            for (int i = 0; i < taxCategories.Count; i++)
                for (int e = 0; e < taxCategories[i].taxRates.Count; e++)
                    if (taxCategories[i].taxRates[e].label.Equals(label.Trim()))
                        return taxCategories[i];

            label = Algs.Instance.ToLatin(label);

            // onda gledam latinični label
            for (int i = 0; i < taxCategories.Count; i++)
                for (int e = 0; e < taxCategories[i].taxRates.Count; e++)
                    if (Algs.Instance.ToLatin(taxCategories[i].taxRates[e].label).Equals(label.Trim()))
                        return taxCategories[i];

            return null;
        }

        internal TaxRateSub GetTaxRateSubForLabel(string label)
        {
            // prvo gledam blokadu po ćiriličnom labelu
            for (int i = 0; i < taxCategories.Count; i++)
                for (int e = 0; e < taxCategories[i].taxRates.Count; e++)
                    if (taxCategories[i].taxRates[e].label.Equals(label.Trim()))
                        return taxCategories[i].taxRates[e];

            // In the second pass, trimming is applied to the converted search label; stored labels
            // are converted but never trimmed.
            label = Algs.Instance.ToLatin(label);

            // onda gledam latinični label
            for (int i = 0; i < taxCategories.Count; i++)
                for (int e = 0; e < taxCategories[i].taxRates.Count; e++)
                    if (Algs.Instance.ToLatin(taxCategories[i].taxRates[e].label).Equals(label.Trim()))
                        return taxCategories[i].taxRates[e];

            return null;
        }
    }
}
