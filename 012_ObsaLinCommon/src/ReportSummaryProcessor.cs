/*
 * Builds the rows shown as totals on reports. GetSummary runs taxable lines through the tax
 * processor, and GetReceiptSummary totals receipt lines. Both format every row's amount as
 * currency text in the foreign currency's number format, or in the current culture's format when
 * the id is 0.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ObsaLin.Common
{
    public class ReportSummaryProcessor
    {
        private GrasslandTaxChargeProcessor taxChargeProcessor { set; get; }
        private IServiceBase<Currency> currencies { set; get; }

        public ReportSummaryProcessor(GrasslandTaxChargeProcessor taxChargeProcessor, IServiceBase<Currency> currencies)
        {
            this.taxChargeProcessor = taxChargeProcessor;
            this.currencies = currencies;
        }

        public List<TaxChargeItem> GetSummary(int foreignCurrencyId, IEnumerable<ITaxable> taxables)
        {
            // With no taxables an empty list is returned and the tax processor is not called.
            if (taxables.Count() == 0)
            {
                return new List<TaxChargeItem>();
            }

            var taxChargeItems = this.taxChargeProcessor.ProcessTax(taxables.ToList());

            var numberInfo = CultureInfo.CurrentCulture.NumberFormat;

            if (foreignCurrencyId != 0)
            {
                // The currency is looked up by its id as a string key.
                numberInfo = currencies.GetItem(foreignCurrencyId.ToString()).NumberFormat;
            }

            taxChargeItems.ForEach(x =>
            {
                // A null total is shown as a formatted zero.
                x.TotalText = x.Total.HasValue ? x.Total.Value.ToString("c", numberInfo) : 0m.ToString("c", numberInfo);
            });

            return taxChargeItems;
        }

        public List<TaxChargeItem> GetReceiptSummary(int foreignCurrencyId, IEnumerable<ReceiptLine> receiptLines)
        {
            var numberInfo = CultureInfo.CurrentCulture.NumberFormat;

            if (foreignCurrencyId != 0)
            {
                numberInfo = currencies.GetItem(foreignCurrencyId.ToString()).NumberFormat;
            }

            List<TaxChargeItem> results = new List<TaxChargeItem>();

            // Total is the sum of payment values, null only when every line's value is null; its
            // text shows 0 in that case.
            results.Add(new TaxChargeItem()
            {
                Name = "Total",
                Total = receiptLines.Sum(x => x.PaymentValue),
                TotalText = (receiptLines.Sum(x => x.PaymentValue)?? 0m).ToString("c", numberInfo),
                FinalAmount = true
            });

            var receiptBalance = receiptLines.Sum(x => x.Balance);
            // A Balance row is added only when the summed balance is above zero.
            if (receiptBalance.GetValueOrDefault() > 0 && receiptBalance.HasValue)
            {
                results.Add(new TaxChargeItem()
                {
                    Name = "Balance",
                    Total = receiptLines.Sum(x => x.Balance),
                    TotalText = (receiptLines.Sum(x => x.Balance)?? 0m).ToString("c", numberInfo)
                });
            }

            return results;
        }
    }
}
