/*
 * Supplies a menu of two entries keyed "ViewCustomer" and "NewCustomer" and turns the chosen key
 * into a navigation request: the first opens CustomersV in view mode, the second opens
 * CustomerEditV with a "new" query. Arriving at this view model also opens CustomersV straight
 * away.
 */
using System.Collections.Generic;
using Grassland.Applications;
using Microsoft.Practices.Prism.Regions;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;

namespace ObsaLin.Applications
{
    public class CustomerBarVM:MenuItemVM
    {        
        public CustomerBarVM()
        {
            Items = new List<StandardMenu>()
            {
                new StandardMenu("ViewCustomer", "View Customers", false),
                new StandardMenu("NewCustomer", "New Customer", false),
            };
        }
        protected override void MenuNavigate(string menu)
        {
            UriQuery query = new UriQuery();
            switch (menu)
            {
                // These case labels must match the keys given to StandardMenu in the constructor,
                // or the entry falls through to the default case.
                case "ViewCustomer":
                    NavigationService.RequestNavigateData(typeof(CustomersV), DisplayMode.View, null);
                    break;
                case "NewCustomer":
                    // Only this branch fills the query, while the view branch passes null.
                    query.Add("new", "new");
                    NavigationService.RequestNavigateAction(typeof(CustomerEditV), query);
                    break;
                // Any other key does nothing.
                default:
                    break;
            }                                    
        }
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // This runs after the base handling on every arrival, so the customer list opens
            // without a menu click.
            NavigationService.RequestNavigateData(typeof(CustomersV), DisplayMode.View, null);
        }
    }
}
