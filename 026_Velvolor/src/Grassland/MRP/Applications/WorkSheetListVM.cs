/*
 * List view model for work sheets. The constructor defines the grid columns, including the owning
 * work order's product name. OnNavigatedTo sets an archive flag when the navigation carries an
 * "archive" parameter. processQuery adds the related WorkOrder to the query's includes and appends
 * a status predicate chosen by that flag.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;

namespace Grassland.MRP.Applications
{
    [AutoCommands]
    public class WorkSheetListVM : ListVM<WorkSheet>
    {
        /// <summary>
        /// Defaults to false, which gives the Open filter until a navigation carries "archive".
        /// </summary>
        private bool archive;
        public WorkSheetListVM() : base(typeof(WorkOrderV), typeof(WorkSheetEditV), typeof(WorkSheetActionV))
        {
            // Quantity uses the "f0" format, so it is shown without decimals, for example 12.6
            // shows as 13.
            SetColumn(x => x.Document.DocumentId, "Document ID", true, 0)
            .SetColumn(x => x.Document.Date, "Date", false, 100)
            .SetColumn(x => x.WOID, "Work Order")
            .SetColumn(x => x.WorkOrder.ProductName, "Product Name", true, 100)
            .SetColumn(x => x.Quantity, "Quantity", false, 100, null, null, null, null, "f0")
            .SetColumn(x => x.Status, "Status", false, 100, null, null, null, null, null, "centerCellStyle")
            .SetColumn(x => x.Audit.UpdatedDate, "Last Update", false, 0, null, null, null,
                DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120));
        }
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // A null context keeps the flag from the previous navigation.
            if (navigationContext != null)
            {
                // Only the presence of the key matters, not its value.
                if (navigationContext.Parameters["archive"] != null)
                {
                    archive = true;
                }
                else
                {
                    archive = false;
                }
            }
        }
        protected override QueryModel processQuery(QueryModel model)
        {
            var ret = base.processQuery(model);
            // This replaces any includes the base query set. The related WorkOrder is requested so
            // the WorkOrder.ProductName column has data to read.
            ret.Includes = new string[] { "WorkOrder" };
            if (archive)
            {
                // Archive mode shows Canceled or Closed sheets; otherwise only Open sheets are
                // shown.
                ret.AdditionalPredicate = DocumentStatusQuery.Generate(WorkSheetStatus.Canceled) + " OR " + DocumentStatusQuery.Generate(WorkSheetStatus.Closed);
            }
            else
            {
                ret.AdditionalPredicate = DocumentStatusQuery.Generate(WorkSheetStatus.Open);
            }
            return ret;
        }
    }
}
