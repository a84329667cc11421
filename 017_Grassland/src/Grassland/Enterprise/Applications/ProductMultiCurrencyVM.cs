/*
 * Lets a product form attach an optional foreign currency to the product it edits, with the choice
 * stored as a "CurrencyId" dynamic property on that product. The currency list is loaded lazily
 * from the injected Currencies service and reloaded on each currency refresh event. SetModel and
 * SetForeignCurrency turn the flag on before choosing a currency, so the selection setter writes
 * the id back to the product. Changes to either the flag or the selection are announced through
 * ForeignCurrencySelected. The list can only load once the Currencies property has been injected.
 */
using Grassland.Business;
using Grassland.Applications;
using Grassland.Dynamics.Controls;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Foundation;

namespace Grassland.Enterprise.Applications
{
    public class ProductMultiCurrencyVM: NotificationObject, IFormExtension
    {
        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        public ProductMultiCurrencyVM(IEventAggregator eventManager)
        {
            // Any currency refresh reloads the list and keeps the selected currency; with none
            // selected (or it is gone) the first currency is selected.
            eventManager.GetEvent<RefreshEvent<Currency>>().Subscribe(currencyRefreshed);
        }

        /// <summary>
        /// The argument is ignored and the whole list is fetched again. A selection with Id 5 is
        /// swapped for the new Id 5 instance. If Id 5 is gone, the first currency is selected, and
        /// with an empty list the selection becomes null. Since this goes through the
        /// SelectedCurrency setter, it may also notify listeners and write to the product.
        /// </summary>
        private void currencyRefreshed(Currency currency)
        {
            CurrencyList = Currencies.GetCollection().ToList();
            SelectedCurrency = CurrencyList.FirstOrDefault(x => selectedCurrency != null && x.Id == selectedCurrency.Id) ?? CurrencyList.FirstOrDefault();
        }

        private List<Currency> currencyList;
        public List<Currency> CurrencyList
        {
            get 
            {
                // Loads on first read. currencyRefreshed reads CurrencyList again, but ToList has
                // already set a non-null field, so the getter does not recurse.
                if (currencyList == null)
                {
                    this.currencyRefreshed(null);
                }
                return currencyList; 
            }
            set
            {
                currencyList = value;
                RaisePropertyChanged(() => CurrencyList);
            }
        }

        /// <summary>
        /// An id of 0 means no foreign currency and leaves the current state unchanged. An id that
        /// matches no currency selects null, and duplicate ids make SingleOrDefault throw.
        /// </summary>
        public void SetForeignCurrency(int foreignCurrencyId)
        {
            if (foreignCurrencyId != 0)
            {
                // The flag is set before the selection so that the selection setter stores the new
                // id on the product.
                this.EnableForeignCurrency = true;
                this.SelectedCurrency = this.CurrencyList.SingleOrDefault(x => x.Id == foreignCurrencyId);
            }
        }

        private Currency selectedCurrency;
        public Currency SelectedCurrency
        {
            get { return selectedCurrency; }
            set 
            {
                selectedCurrency = value;
                RaisePropertyChanged(() => SelectedCurrency);
                // Listeners hear about selections only while the foreign currency is enabled, and
                // a null selection is passed on too.
                if (this.EnableForeignCurrency && ForeignCurrencySelected != null)
                {
                    this.ForeignCurrencySelected(selectedCurrency);
                }
                // Writes the chosen id back to the product while foreign currency is enabled, but
                // clearing the selection to null leaves the stored id in place.
                if (this.EnableForeignCurrency && this.product != null && selectedCurrency != null)
                {
                    this.product.Dynamic.Extension.CurrencyId = selectedCurrency.Id;
                }
            }
        }

        private bool enableForeignCurrency;
        public bool EnableForeignCurrency
        {
            get { return enableForeignCurrency; }
            set 
            {
                enableForeignCurrency = value;
                RaisePropertyChanged(() => EnableForeignCurrency);
                // Enabling re-announces the current selection and stores it; disabling announces null and
                // removes "CurrencyId" from the product.
                if (this.EnableForeignCurrency && this.product != null && this.selectedCurrency != null)
                {
                    this.product.Dynamic.Extension.CurrencyId = this.selectedCurrency.Id;
                }
                if (this.EnableForeignCurrency && ForeignCurrencySelected != null)
                {
                    this.ForeignCurrencySelected(this.selectedCurrency);
                }
                else if (!this.EnableForeignCurrency)
                {
                    if (this.ForeignCurrencySelected != null)
                    {
                        this.ForeignCurrencySelected(null);
                    }
                    if (this.product != null)
                    {
                        this.product.Dynamic.RemoveProperty("CurrencyId");
                    }
                }
            }
        }

        /// <summary>
        /// Raised with the chosen currency while enabled, and with null when the flag is turned
        /// off.
        /// </summary>
        public event Action<Currency> ForeignCurrencySelected;

        /// <summary>
        /// No work is done around saving. The currency id is kept on the product by the property
        /// setters as they change.
        /// </summary>
        public void ModelSaved<T>(T model)
        {
        }

        public void SavingModel<T>(T model)
        {
        }

        private Product product;
        /// <summary>
        /// The model is expected to be a Product. If it has no stored "CurrencyId", the flag and
        /// the selection keep their current values.
        /// </summary>
        public void SetModel<T>(T model)
        {
            this.product = model as Product;
            if (this.product.Dynamic.ContainsProperty("CurrencyId"))
            {
                // A stored id such as 7 turns the flag on and selects currency 7. If no currency
                // has that id, the selection becomes null.
                int storedCurrencyId = this.product.Dynamic.GetProperty<int>("CurrencyId");
                this.EnableForeignCurrency = true;
                this.SelectedCurrency = this.CurrencyList.SingleOrDefault(x => x.Id == storedCurrencyId);
            }
        }

        /// <summary>
        /// This fixed title names this extension to the form that hosts it.
        /// </summary>
        public string ViewName
        {
            get { return "Foreign Currency"; }
        }
    }
}
