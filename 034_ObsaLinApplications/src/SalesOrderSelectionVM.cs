/*
 * Exposes a sales order search view model that Unity injects through the SalesOrderSearch
 * property.
 */
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    public class SalesOrderSelectionVM : NotificationObject
    {
        [Dependency]
        public SalesOrderSearchVM SalesOrderSearch { get; set; }

    }
}
