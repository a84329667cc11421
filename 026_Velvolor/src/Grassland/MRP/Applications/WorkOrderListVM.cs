/*
 * List view model for work orders. The constructor sets up the grid columns. OnNavigatedTo then
 * records whether the navigation asked for the archive. processQuery reads that flag to add a
 * status filter to the query the base class builds, so the filter follows the most recent
 * navigation.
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
    public class WorkOrderListVM : ListVM<WorkOrder>
    {
        /// <summary>
        /// Set only in OnNavigatedTo. It stays false until a navigation carries the "archive"
        /// parameter, so the default list is the Confirmed one.
        /// </summary>
        private bool archive;
        public WorkOrderListVM() : base(typeof(WorkOrderV), typeof(WorkOrderEditV), typeof(WorkOrderActionV))
        {
            // The Document ID column is rendered as a link bound to "ViewCommand". The Last Update
            // column shows relative time from Audit.UpdatedDate.
            SetColumn(x => x.Document.DocumentId, "Document ID", true, 0, null, null, null, DataGridColumnHelper.GenerateLink("DocumentId", "Document.DocumentId",
                "ViewCommand", 150))
            .SetColumn(x => x.Document.Date, "Date", false, 100)
            .SetColumn(x => x.ReferenceID, "Reference Number")
            .SetColumn(x => x.BOMID, "BOM ID", true, 100)
            .SetColumn(x => x.BillOfMaterialReferenceID, "BOM Reference", true, 100)
            .SetColumn(x => x.ProductName, "Product Name", true, -1)
            .SetColumn(x => x.Status, "Status", false, 100, null, null, null, null, null, "centerCellStyle")
            .SetColumn(x => x.Audit.UpdatedDate, "Last Update", false, 0, null, null, null,
                DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120));
        }
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // A null context leaves the flag as the previous navigation set it.
            if(navigationContext != null)
            {
                // Only the presence of the key matters, not its value. WorkOrderMenuVM's Archive
                // action passes "archive"="archive", and any non-null value sets the flag.
                if(navigationContext.Parameters["archive"] != null)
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
            // The status predicate is set on the query the base returns, so the base's own
            // criteria are kept.
            var ret = base.processQuery(model);
            if(archive)
            {
                // In archive mode either Canceled or Closed orders match, joined by a literal " OR
                // ".
                ret.AdditionalPredicate = DocumentStatusQuery.Generate(WorkOrderStatus.Canceled) + " OR " + DocumentStatusQuery.Generate(WorkOrderStatus.Closed);
            }
            else
            {
                // Only Confirmed orders show here, so a status other than these three appears in
                // neither list.
                ret.AdditionalPredicate = DocumentStatusQuery.Generate(WorkOrderStatus.Confirmed);
            }
            return ret;
        }
    }
}
