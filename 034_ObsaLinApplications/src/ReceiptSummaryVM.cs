/*
 * Builds the totals rows shown for a receipt from its lines and converts the final amount with a
 * currency processor. `UpdateSummary` keeps a copy of the lines. Later calls to `SetCurrency` or
 * to the `Rate` setter rerun it on that copy, so the rows and currency information follow the
 * chosen foreign currency and exchange rate. Text formatting uses the foreign currency's number
 * format when one is set, and the current culture otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Business;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Common;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Enterprise.Applications;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;

namespace ObsaLin.Applications
{
    public class ReceiptSummaryVM : NotificationObject
    {
        GrasslandCurrency currency;
        public GrasslandCurrency Currency { get { return currency; }
        set { 
            currency = value;
            RaisePropertyChanged(() => Currency);
            RaisePropertyChanged(() => Rate);
        }
        }

        private GrasslandCurrencyProcessor currencyProcesser;
        public GrasslandCurrencyProcessor CurrencyProcessor
        {
            get { return currencyProcesser ?? (currencyProcesser = new GrasslandCurrencyProcessor()); }
        }

        List<TaxChargeItem> items;
        public List<TaxChargeItem> Items
        {
            get { return items; }
            set { items = value; 
            RaisePropertyChanged(() => Items);
            }
        }

        private CurrencyProcessResult currencyInformation;
        public CurrencyProcessResult CurrencyInformation
        {
            get { return currencyInformation; }
            set
            {
                currencyInformation = value;
                RaisePropertyChanged(() => CurrencyInformation);
            }
        }

        public decimal Rate
        {
            // Without a `Currency` the rate reads as 0. Setting it then changes nothing stored,
            // but it still refreshes the summary if lines have been seen before.
            get { if(Currency != null) return Currency.Rate; else return 0; }
            set { if(Currency != null) Currency.Rate = value; if (currentReceiptLines != null) UpdateSummary(currentReceiptLines);
            RaisePropertyChanged(() => Rate);
            }
        }

        public void UpdateSummary(IEnumerable<ReceiptLine> receiptLines)
		{
			// This copy is what `Rate` and `SetCurrency` recompute from later.
			currentReceiptLines = receiptLines.ToList();
			var items = new List<TaxChargeItem>
			  {
				  new TaxChargeItem { 
					  Name = "Total", 
					  Total = receiptLines.Sum(x => x.PaymentValue), 
				 FinalAmount = true,
                 
				  }
			  };

			// A Balance row follows the Total when the summed balance is not zero, so a fully paid
			// receipt shows Total alone.
			var balance = receiptLines.Sum(x => x.Balance);
			if (balance != 0 || balance == null)
			{
				items.Add(new TaxChargeItem { 
					Name = "Balance", 
					Total = receiptLines.Sum(x => x.Balance) });
			}
            
            // Only the Total row has `FinalAmount` set, so the summed payment value is what gets
            // converted.
            CurrencyInformation = CurrencyProcessor.ProcessCurrency(items.Last(x => x.FinalAmount).Total, Currency, foreignCurrency);

            if (this.foreignCurrency != null)
            {
                // A missing total is shown as a zero amount in the foreign currency's format.
                items.ToList().ForEach(x => 
                    x.TotalText = x.Total.HasValue ? x.Total.Value.ToString("c", foreignCurrency.NumberFormat) : ((decimal)0).ToString("c", foreignCurrency.NumberFormat));
			}
            else
            {
                // Formats with the current culture's currency pattern. A null `Total` formats as
                // empty text here.
                items.ToList().ForEach(x => x.TotalText = string.Format("{0:c}", x.Total));
			}
			Items = items;
			// With no lines, the rows are cleared, although `CurrencyInformation` has already been
			// recomputed from a zero total.
			if (receiptLines.Count() == 0)
			{
				Items = new List<TaxChargeItem>();
			}
		}
        protected Grassland.Enterprise.Domain.Currency foreignCurrency;
        public void SetCurrency(Grassland.Enterprise.Domain.Currency currency)
        {
            this.foreignCurrency = currency;
            if (currentReceiptLines != null)
                UpdateSummary(currentReceiptLines);
            RaisePropertyChanged(() => Rate);
        }
        List<ReceiptLine> currentReceiptLines;
    }
}
