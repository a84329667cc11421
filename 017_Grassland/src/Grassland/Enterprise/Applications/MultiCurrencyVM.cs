/*
 * Keeps the currencies from the injected Currencies service and the one chosen as a document's
 * foreign currency, and reports the choice through ForeignCurrencySelected. The list loads on the
 * first read of CurrencyList and again on each Currency refresh event, and every load selects the
 * first currency. Listeners hear the selected currency only while EnableForeignCurrency is true,
 * and hear null when it is switched off.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    public class MultiCurrencyVM : NotificationObject, IFormExtension
    {
        public MultiCurrencyVM(IEventAggregator eventManager)
        {
            //订阅Currency刷新事件
            eventManager.GetEvent<RefreshEvent<Currency>>().Subscribe(currencyRefreshed);
        }

        /// <summary>
        /// Unity sets this after construction, so the constructor cannot load currencies; loading
        /// waits for the first CurrencyList read or refresh event.
        /// </summary>
        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        private List<Currency> currencyList;
        public List<Currency> CurrencyList
        {
            get
            {
                if (currencyList == null)
                {
                    currencyRefreshed(null);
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
        /// The refreshed currency is ignored and the whole list is reloaded. The selection goes
        /// back to the first item, or null for an empty list, which replaces any chosen foreign
        /// currency.
        /// </summary>
        private void currencyRefreshed(Currency currency)
        {
            CurrencyList = Currencies.GetCollection(null, null).ToList();
            SelectedCurrency = CurrencyList.FirstOrDefault();
        }

        private Currency selectedCurrency;
        public Currency SelectedCurrency
        {
            get { return selectedCurrency; }
            set
            {
                selectedCurrency = value;
                RaisePropertyChanged(() => SelectedCurrency);
                if (EnableForeignCurrency && ForeignCurrencySelected != null)
                {
                    ForeignCurrencySelected(selectedCurrency);
                }
            }
        }

        /// <summary>
        /// An id of 0 changes nothing. Otherwise, enabling first raises the event with the current
        /// selection. The lookup may then load the list, which raises it with the first currency.
        /// The found currency, or null for an unknown id, raises it once more.
        /// </summary>
        public void SetForeignCurrency(int foreignCurrencyId)
        {
            if (foreignCurrencyId != 0)
            {
                EnableForeignCurrency = true;
                SelectedCurrency = CurrencyList.SingleOrDefault(x => x.Id == foreignCurrencyId);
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
                //如果启用外币 就触发CurrencySelected事件
                if (EnableForeignCurrency && ForeignCurrencySelected != null)
                {
                    ForeignCurrencySelected(selectedCurrency);
                }
                else if (!EnableForeignCurrency && ForeignCurrencySelected != null)
                {
                    // Null tells listeners that no foreign currency applies.
                    ForeignCurrencySelected(null);
                }
            }
        }

        public event Action<Currency> ForeignCurrencySelected;

        public string ViewName { get { return "Currency"; } }

        public void SetModel<T>(T model) { }

        public void SavingModel<T>(T model) { }

        public void ModelSaved<T>(T model) { }
    }
}
