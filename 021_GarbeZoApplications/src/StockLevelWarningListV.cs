/*
 * Pairs an empty list view with a list view-model for stock level warnings. The view-model shows
 * three columns: product name, current quantity at width 100 and minimum order quantity at width
 * 150.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using System.Windows;

namespace GarbeZo.Applications
{
    public class StockLevelWarningListV: ListV
    {
        public StockLevelWarningListV()
            :base()
        {
        }
    }

    public class StockLevelWarningListVM : ListVM<StockLevelWarning>
    {
        public StockLevelWarningListVM()
            :base()
        {
            SetColumn(x => x.ProductName, null, false, -1)
                .SetColumn(x => x.CurrentQuantity, null, false, 100)
                .SetColumn(x => x.MinimumOrderQuantity, null, false, 150);
        }
    }
}
