/*
 * Configures a ListVM for Customer items: the constructor passes three view types to the base
 * class and chains SetColumn calls to define the grid columns, while an override supplies a
 * separate view type for actions on the items.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using System;

namespace ObsaLin.Applications
{
    [AutoCommands]
    public class CustomerListVM : ListVM<Customer>
    {
        public CustomerListVM(IEventAggregator eventService) : 
            base(typeof(CustomerV), typeof(CustomerEditV), typeof(CustomerActionV))
        {
            // The Name and last-update columns use generated templates: a link bound to
            // ViewCommand, and a relative time read from Audit.UpdatedDate.
            SetColumn(x => x.Name, null, true, 0d, null, null, null, DataGridColumnHelper.GenerateLink("Name", "Name", "ViewCommand", -1d), null, null)
                .SetColumn(x => x.Email, "Email", true, 250d, null, null, null, null, null, null)
                .SetColumn(x => x.PhonePrimary, "Phone (Primary)", true, 150d, null, null, null, null, null, null)
                .SetColumn(x => x.Audit.UpdatedDate, null, false, 0d, null, null, null, DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120d), null, null)
                ;
        }

        public override Type ItemsActionView
        {
            get
            {
                return typeof(CustomersActionV);
            }
        }
    }
}
