/*
 * List view model for retail discounts that names RetailDiscountEditV as its edit view and defines
 * the grid columns.
 */
using Grassland.Applications;
using System.Reactive.Linq;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Applications
{
    [AutoCommands]
    public class RetailDiscountsVM : ListVM<RetailDiscount>
    {
        public RetailDiscountsVM(Microsoft.Practices.Prism.Events.IEventAggregator eventService)
            : base(null, typeof(RetailDiscountEditV), null)
        {
            // Columns chain in display order; Short Name and Sort Order get spaced headers, and
            // Description gets no explicit width.
            SetColumn(x => x.Name,width:150)
            .SetColumn(x => x.ShortName, "Short Name",width:100)
            .SetColumn(x => x.Description)
            .SetColumn(x => x.Type,width:100)
            .SetColumn(x => x.SortOrder, "Sort Order",width:100);
        }


    }
}
