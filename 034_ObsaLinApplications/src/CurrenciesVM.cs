/*
 * Drives the currency list by deriving from the generic collection view model, which handles
 * loading and selection. It only chooses which views open items and what happens around selection.
 * Both editing and creating a currency open CurrencyEditV, and there is no detail view. Selecting
 * a currency in View mode shows CurrencyTabV as a contextual ribbon menu for that currency's id,
 * and leaving the list removes that menu again.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Windows;

namespace ObsaLin.Applications
{
    public class CurrenciesVM : GrasslandCollectionVM<Currency>
    {
        public CurrenciesVM(IEventAggregator eventService)
            : base(eventService)
        {

        }

        public override Type ItemEditView
        {
            get
            {
                return typeof(CurrencyEditV);
            }
        }

        public override Type ItemNewView
        {
            get
            {
                return typeof(CurrencyEditV);
            }
        }

        public override Type ItemDetailView
        {
            get
            {
                return null;
            }
        }

        protected override void SelectItem(Currency item)
        {
            base.SelectItem(item);

            // No menu is requested when the selection is cleared to null or the list is not in
            // View mode, so the tab never gets an id for a missing item.
            if (item != null && Mode == DisplayMode.View)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(CurrencyTabV), query);
            }
        }



        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            
            NavigationService.RemoveContextualMenu(typeof(CurrencyTabV));
        }
    }
}
