/*
 * Checks TaxRatesS.calcPorez on a table with two fixed-amount labels (categoryType 2) and one
 * percentage label. The singleton's current tax table is swapped for this one and put back in
 * finally, so later tests still see the table they had.
 */
using System.Collections.Generic;
using PRITAVEL.Singletons;
using Xunit;

namespace ESIR.Tests
{
    public class TaxRatesTests
    {
        [Fact]
        public void Tax_WithTwoFixedAmountLabels_CountsEachOnce()
        {
            // The table is shared by every test in the process, so it is saved before the swap.
            TaxRate saved = TaxRatesS.Ins.currentTaxRate;
            var rates = new TaxRate();
            rates.taxCategories.Add(new TaxCategory { categoryType = 2, taxRates = { new TaxRateSub { label = "X", rate = 2 }, new TaxRateSub { label = "Y", rate = 3 } } });
            rates.taxCategories.Add(new TaxCategory { categoryType = 0, taxRates = { new TaxRateSub { label = "Z", rate = 20 } } });
            TaxRatesS.Ins.currentTaxRate = rates;
            try
            {
                // 2 + 3 fixed, then 20 % shared out of the 120 left: 5 + 120 * 20 / 120 = 25.
                Assert.Equal(25f, TaxRatesS.Ins.calcPorez(125, 1, new List<string> { "X", "Y", "Z" }), 3);
            }
            finally
            {
                TaxRatesS.Ins.currentTaxRate = saved;
            }
        }
    }
}
