/*
 * Lists payment methods in a grid and names the views used to edit or create one. The constructor
 * sets the columns: name at default width, then short name, sort order and description at fixed
 * widths, and the last-update time as a relative-time column whose template carries its own header
 * and width. Edit and new requests both open PaymentMethodEditV.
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
    public class PaymentMethodsVM : ListVM<PaymentMethod>
    {
        public PaymentMethodsVM(IEventAggregator eventService)
            : base(typeof(PaymentMethodsV))
        {
            this.SetColumn(x => x.Name)
                .SetColumn(x => x.ShortName, width: 180)
                .SetColumn(x => x.SortOrder, width: 100)
                .SetColumn(x => x.Description, width: 150)
                .SetColumn(x => x.Audit.UpdatedDate, width: 0, columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 150));
        }

        public override Type ItemEditView
        {
            get
            {
                return typeof(PaymentMethodEditV);
            }
        }

        public override Type ItemNewView
        {
            get
            {
                return typeof(PaymentMethodEditV);
            }
        }
    }
}
