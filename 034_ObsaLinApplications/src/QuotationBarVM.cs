/*
 * Menu model for the quotation section: the constructor fills Items with three entries whose first
 * argument is the key MenuNavigate switches on, and MenuNavigate maps each key to a data or action
 * navigation of a view.
 */
using Grassland.Applications;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using System.Collections.Generic;

namespace ObsaLin.Applications
{
    public class QuotationBarVM : MenuItemVM
    {
        public QuotationBarVM() {
            Items = new List<StandardMenu> {
                new StandardMenu("ViewQuotation", "View Quotations"),
                new StandardMenu("NewQuotation", "New Quotation"),
                new StandardMenu("QuotationArchive", "Archive"),
            };
        }

        protected override void MenuNavigate(string menu)
        {
            // Only the NewQuotation branch passes this new=new query; the other branches ignore
            // it.
            var queries = new UriQuery() { { "new", "new" } };
            
            switch (menu)
            {
                case "ViewQuotation":
                    NavigationService.RequestNavigateData(typeof(QuotationsV));
                    break;

                case "NewQuotation":
                    NavigationService.RequestNavigateAction(typeof(QuotationNewV), queries);
                    break;

                case "QuotationArchive":
                    NavigationService.RequestNavigateData(typeof(QuotationsAsyncV));
                    break;

                // An unrecognised key, including null, leaves the current view unchanged.
                default:
                    break;
            }
        }
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // After the base handling runs, arriving at this section opens the quotations list,
            // the same target as the ViewQuotation entry.
            NavigationService.RequestNavigateData(typeof(QuotationsV));
        }
    }
}
