/*
 * Lists stock movement reasons in three columns: Reason at width 120, Description at -1 and Type
 * at 100. StockMovementReasonEditV is given to the base list as the edit view, and it is paired
 * with an empty list view.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using System;

namespace GarbeZo.Applications
{
    public class StockMovementReasonListV : ListV
    {
        public StockMovementReasonListV()
            : base()
        {

        }
    }

    public class StockMovementReasonListVM : ListVM<StockMovementReason>
    {
        public StockMovementReasonListVM()
            : base(editView: typeof(StockMovementReasonEditV))
        {
            SetColumn(x => x.Reason, width: 120)
                .SetColumn(x => x.Description, width: -1)
                .SetColumn(x => x.Type, width: 100);
        }
    }
}
