/*
 * Builds the summary rows (totals, deposits, balances) shown under sales and payment documents,
 * each a TaxChargeItem with formatted currency text. The tax-driven summaries start from the
 * tax-charge processor's ProcessTax output, then move the final-amount marker to an appended row;
 * receipt and payment summaries sum their lines directly. Every method uses the current culture's
 * number format unless a nonzero foreign currency id selects that currency's format from the
 * currency service. processCurrencyText then stamps text, currency id and symbol on every row.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Grassland.Enterprise.Common
{
    public class ReportSummaryProcessor
    {
        /// <summary>
        /// Public and settable; the tax-driven summaries call ProcessTax on it, so it must be set
        /// before GetSummary or GetSalesOrderSummary.
        /// </summary>
        public GrasslandTaxChargeProcessor TaxChargeProcessor { get; set; }
        private IServiceBase<Currency> currencies { get; set; }

        public ReportSummaryProcessor(GrasslandTaxChargeProcessor taxChargeProcessor, IServiceBase<Currency> currencies) 
        {
            TaxChargeProcessor = taxChargeProcessor;
            this.currencies = currencies;
        }

        /// <summary>
        /// Processes flagged ManualInput; returns a fresh empty list when the processor or its
        /// process list is null, so callers can enumerate without checks.
        /// </summary>
        public List<TaxChargeSettingProcess> ManualInputProcesses
        {
            get
            {
                if (TaxChargeProcessor != null && TaxChargeProcessor.TaxChargeCalculationProcesses != null)
                {
                    return TaxChargeProcessor.TaxChargeCalculationProcesses.Where(x => x.ManualInput).ToList();
                }
                return new List<TaxChargeSettingProcess>();
            }
        }

        public List<TaxChargeItem> GetSummary(int foreignCurrencyId, IEnumerable<ITaxable> taxables, Dictionary<string, decimal> inputs = null, decimal? deposit = null)
        {
            var taxChargeItems = TaxChargeProcessor.ProcessTax(taxables.ToList(), inputs);
            // With a deposit, the last row marked FinalAmount supplies the grand total, every flag
            // is cleared, and Deposit Paid plus a final Due row are appended; e.g. total 100,
            // deposit 30 gives Due 70.
            if (deposit.HasValue)
            {
                var grandTotal = taxChargeItems.LastOrDefault(x => x.FinalAmount).Total;
                taxChargeItems.ForEach(x => x.FinalAmount = false);
                taxChargeItems.Add(new TaxChargeItem { Name = "Deposit Paid", Total = deposit });
                taxChargeItems.Add(new TaxChargeItem { Name = "Due", Total = grandTotal - deposit, FinalAmount = true });
            }

            var numberInfo = CultureInfo.CurrentCulture.NumberFormat;
            // Zero means no foreign currency, so the current culture's currency format applies.
            if (foreignCurrencyId != 0)
            {
                numberInfo = currencies.GetItem(foreignCurrencyId.ToString()).NumberFormat;
            }
            processCurrencyText(taxChargeItems, foreignCurrencyId, numberInfo);

            return taxChargeItems;
        }

        /// <summary>
        /// Overwrites TotalText, CurrencyId and Symbol on every row; a null Total is shown as zero
        /// in the chosen format.
        /// </summary>
        private void processCurrencyText(List<TaxChargeItem> taxChargeItems, int foreignCurrencyId, NumberFormatInfo numberInfo)
        {
            taxChargeItems.ForEach(x => 
            {
                x.TotalText = x.Total.HasValue ? x.Total.Value.ToString("c", numberInfo) : decimal.Zero.ToString("c", numberInfo);
                x.CurrencyId = foreignCurrencyId;
                x.Symbol = numberInfo.CurrencySymbol;
            });
        }

        public List<TaxChargeItem> GetSalesOrderSummary(int foreignCurrencyId, IEnumerable<ITaxable> taxables, IEnumerable<SalesOrderReceipt> receipts)
        {
            var taxChargeItems = TaxChargeProcessor.ProcessTax(taxables.ToList());
            // The grand total is read from the last FinalAmount row before the flags are cleared.
            var grandTotal = taxChargeItems.LastOrDefault(x => x.FinalAmount).Total;
            taxChargeItems.ForEach(x => x.FinalAmount = false);
            // Here the Deposit row carries the final flag, not Balance; e.g. total 200 with
            // receipts of 50 and 30 gives Deposit 80 and Balance 120.
            taxChargeItems.Add(new TaxChargeItem { Name = "Deposit", FinalAmount = true, Total = receipts.Sum(x => x.UnitValue) });
            taxChargeItems.Add(new TaxChargeItem { Name = "Balance", Total = grandTotal - receipts.Sum(x => x.UnitValue) });

            var numberInfo = CultureInfo.CurrentCulture.NumberFormat;
            if (foreignCurrencyId != 0)
            {
                numberInfo = currencies.GetItem(foreignCurrencyId.ToString()).NumberFormat;
            }
            processCurrencyText(taxChargeItems, foreignCurrencyId, numberInfo);

            return taxChargeItems;

        }

        public List<TaxChargeItem> GetReceiptSummary(int foreignCurrencyId, IEnumerable<ReceiptLine> receiptLines)
        {
            var numberInfo = CultureInfo.CurrentCulture.NumberFormat;
            if (foreignCurrencyId != 0)
            {
                numberInfo = currencies.GetItem(foreignCurrencyId.ToString()).NumberFormat;
            }

            var taxChargeItems = new List<TaxChargeItem>();
            // TotalText set here is rewritten by processCurrencyText below from Total with the
            // same format.
            taxChargeItems.Add(new TaxChargeItem { Name = "Total", Total = receiptLines.Sum(x => x.PaymentValue), TotalText = receiptLines.Sum(x => x.PaymentValue).GetValueOrDefault().ToString("c", numberInfo), FinalAmount=true });
            // Only a positive summed balance adds a Balance row; zero or negative leaves it out.
            if (receiptLines.Sum(x => x.Balance) > 0) taxChargeItems.Add(new TaxChargeItem { Name = "Balance", Total = receiptLines.Sum(x => x.Balance), TotalText = receiptLines.Sum(x => x.Balance).GetValueOrDefault().ToString("c", numberInfo) });
            processCurrencyText(taxChargeItems, foreignCurrencyId, numberInfo);

            return taxChargeItems;
        }

        public List<TaxChargeItem> GetPaymentSummary(int foreignCurrencyId, IEnumerable<PaymentLine> paymentLines)
        {
            var numberInfo = CultureInfo.CurrentCulture.NumberFormat;
            if (foreignCurrencyId != 0)
            {
                numberInfo = currencies.GetItem(foreignCurrencyId.ToString()).NumberFormat;
            }

            var taxChargeItems = new List<TaxChargeItem>();
            taxChargeItems.Add(new TaxChargeItem { Name = "Total", Total = paymentLines.Sum(x => x.PaymentValue), TotalText = paymentLines.Sum(x => x.PaymentValue).GetValueOrDefault().ToString("c", numberInfo), FinalAmount=true });
            // Same rule as the receipt summary: the Balance row appears only when the summed
            // balance is positive.
            if (paymentLines.Sum(x => x.Balance) > 0) taxChargeItems.Add(new TaxChargeItem { Name = "Balance", Total = paymentLines.Sum(x => x.Balance), TotalText = paymentLines.Sum(x => x.Balance).GetValueOrDefault().ToString("c", numberInfo) });
            processCurrencyText(taxChargeItems, foreignCurrencyId, numberInfo);

            return taxChargeItems;
        }
    }

}
