/*
 * Supplies the two-entry button bar for receipts. Each StandardMenu's first argument is the key
 * that MenuNavigate switches on: one key opens the receipt list, the other opens a new receipt
 * form. Each time the bar is navigated to, the receipt list is also shown.
 */
using Grassland.Infrastructure;
using Grassland.Applications;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using Grassland.Infrastructure;

namespace ObsaLin.Applications
{
    /// <summary>
    /// A specialized Action that is used to configure dynamic menu (Button Bar) in the PaymentBarV View.
    /// </summary>
    public class PaymentBarVM : MenuItemVM
    {


        public PaymentBarVM()
        {
            // These keys must match the case labels in MenuNavigate exactly, or the entry does
            // nothing.
            Items = new List<StandardMenu>
            {
                new StandardMenu("ViewReceipt","View Receipts",false)
                , new StandardMenu("NewReceipt","New Receipt",false)
            };
        }


        /// <summary>
        /// The query is built for every call but is used only by the NewReceipt case. Unknown keys
        /// fall to default and navigate nowhere.
        /// </summary>
        protected override void MenuNavigate(string menu)
        {
            UriQuery query = new UriQuery();
            query.Add("new", "new");
            switch (menu)
            {
                case "ViewReceipt":
                    NavigationService.RequestNavigateData(typeof(PaymentsAsyncV), DisplayMode.View);
                    break;
                case "NewReceipt":
                    NavigationService.RequestNavigateAction(typeof(PaymentEditV), query);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// After the base handler runs, the receipt list opens in View mode.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            NavigationService.RequestNavigateData(typeof(PaymentsAsyncV), DisplayMode.View);
        }
    }
}
