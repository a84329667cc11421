/*
 * Edits a WorkSheet and keeps its produced and balance quantities in step with a chosen WorkOrder.
 * Selecting an order copies its id and document number onto the model and recomputes the
 * quantities, which are also recomputed whenever the model changes. Clearing the selection blanks
 * only the document number, and quantities stay as they were while no order is selected.
 */
using Grassland.Declarative;

using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;

using Microsoft.Practices.Unity;

using System.Linq;

namespace Grassland.MRP.Applications
{
    public class WorkSheetEditVM : GrasslandEditVM<WorkSheet>
    {
        public WorkSheetEditVM()
        {
            // Navigation path kept for the base class when it loads the sheet and its order.
            includes = new string[] { "WorkOrder.WorkSheets" };
        }

        protected override void onModelChanged(WorkSheet model)
        {
            updateQuantities();
        }

        [Dependency]
        public WorkOrderSearch WOSearch { get; set; }

        [Dependency]
        public IServiceBase<WorkSheet> WorkSheets { get; set; }

        private void updateQuantities()
        {
            if (SelectedWorkOrder != null)
            {
                // Reloads the chosen order with its sheets and counts only Closed sheets.
                // Example: ordered 100, closed sheets of 30 and 20 give produced 50, balance
                // 50.
                this.Model.QuantityProduced = WOSearch.Service.GetItemById(selectedWorkOrder.Id, "WorkSheets").WorkSheets.Where(x => x.Status == WorkSheetStatus.Closed).Sum(x => x.Quantity);
                // Balance goes negative when closed sheets exceed the order, e.g. ordered 100 with
                // 120 closed gives -20.
                this.Model.QuantityBalance = selectedWorkOrder.Quantity - this.Model.QuantityProduced;
            }
        }
        WorkOrder selectedWorkOrder;
        public WorkOrder SelectedWorkOrder
        {
            get { return selectedWorkOrder; }
            set
            {
                // Reassigning the same order returns early, so nothing is recalculated or
                // notified.
                if (selectedWorkOrder == value) return;
                selectedWorkOrder = value;
                if (selectedWorkOrder != null)
                {
                    confirmWorkOrder(selectedWorkOrder);
                }
                else
                {
                    // WorkOrderId keeps the previous order's id; only WOID is cleared.
                    resetWorkOrder();
                }
                RaisePropertyChanged(() => SelectedWorkOrder);

            }
        }

        private void resetWorkOrder()
        {
            Model.WOID = string.Empty;
        }

        private void confirmWorkOrder(WorkOrder selectedWorkOrder)
        {
            Model.WorkOrderId = selectedWorkOrder.Id;
            Model.WOID = selectedWorkOrder.DocumentId;
            updateQuantities();
        }

    }
}
