/*
 * Builds a list of tax and charge lines from a set of taxable inputs and converts the final total
 * between currencies. UpdateSummary runs the tax processor, takes the total of the last line
 * flagged FinalAmount, passes it with Currency and the foreign currency to CurrencyProcessor, and
 * sets a formatted TotalText on each line. The last taxables are kept in currentTaxables, so
 * changing Rate or calling SetCurrency recomputes the summary without the caller resending the
 * inputs.
 */
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Applications
{
    public class SummaryVM : NotificationObject
    {
        private GrasslandCurrency currency;
        private GrasslandCurrencyProcessor currencyProcessor;
        private List<TaxChargeItem> items;
        private CurrencyProcessResult currencyInformation;
        private List<ITaxable> currentTaxables;
        private Currency foreignCurrency;

        [Dependency]
        public GrasslandTaxChargeProcessor TaxChargeProcessor { get; set; }
        
        [Dependency]
        public IUnityContainer Container { get; set; }
        
        public GrasslandCurrency Currency
        {
            get { return currency; }
            set
            {
                currency = value;
                RaisePropertyChanged(() => Currency);
                // Rate is read from Currency, so replacing Currency also notifies Rate.
                RaisePropertyChanged(() => Rate);
            }
        }

        public GrasslandCurrencyProcessor CurrencyProcessor
        {
            get
            {
                // The processor is created on first read and then reused.
                return currencyProcessor ?? (currencyProcessor = new GrasslandCurrencyProcessor());
            }
        }

        public List<TaxChargeItem> Items
        {
            get { return items; }
            set
            {
                items = value;
                RaisePropertyChanged(() => Items);
            }
        }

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
            get
            {
                // With no currency set, the rate reads as zero.
                if (Currency != null)
                    return Currency.Rate;
                else
                    return new decimal(0);
            }

            set
            {
                if (Currency != null)
                    Currency.Rate = value;
                // The summary is recomputed only after UpdateSummary has run at least once.
                if (currentTaxables != null)
                {
                    UpdateSummary(currentTaxables);
                }
                RaisePropertyChanged(() => Rate);
            }
        }

        public void UpdateSummary(IEnumerable<ITaxable> taxables)
        {
            // The inputs are copied to a list before processing, so later Rate or currency changes
            // reuse this snapshot.
            currentTaxables = taxables.ToList();
            var calucaltedItems = TaxChargeProcessor.ProcessTax(taxables.ToList());
            // At least one processed line must have FinalAmount set, or Last() throws
            // InvalidOperationException. Its Total is the amount handed to currency conversion.
            CurrencyInformation = CurrencyProcessor.ProcessCurrency(calucaltedItems.Where(x => x.FinalAmount).Last().Total, Currency, foreignCurrency);
            // Without a foreign currency, totals use the current culture's currency format. With
            // one, they use that currency's NumberFormat, and a null Total is shown as zero.
            if (foreignCurrency == null)
                calucaltedItems.ToList().ForEach(x => x.TotalText = string.Format("{0:c}", x.Total));
            else
                calucaltedItems.ToList().ForEach(x => x.TotalText = x.Total.HasValue? x.Total.Value.ToString("c", foreignCurrency.NumberFormat) : new decimal(0).ToString("c", foreignCurrency.NumberFormat));
            Items = calucaltedItems;
        }

        public void SetCurrency(Currency currency)
        {
            // Passing null returns to formatting in the current culture on the next recompute.
            foreignCurrency = currency;
            if(currentTaxables != null)
            {
                UpdateSummary(currentTaxables);
            }
            RaisePropertyChanged(() => Rate);
        }
    }
}
