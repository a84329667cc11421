/*
 * Edits a material issue note around a chosen work order. Setting SelectedWorkOrder clears the
 * note's lines, then loads that order with its issue and return notes and has MINLinesVM add one
 * line per order line. onModelChanged gives MINLinesVM the same note.
 */
using System.Linq;
using Grassland.Applications;
using Grassland.Declarative;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Edits a material issue note: picking a work order adds one line per work order line, as
    /// MRNEditVM does for return notes.
    /// </summary>
    [QuickPropertyChanged]
    public class MINEditVM : GrasslandEditVM<MaterialIssueNote>
    {
        [Dependency]
        public WorkOrderSearch WOSearch { get; set; }
        [Dependency]
        public MINLinesVM MINLines { get; set; }

        WorkOrder selectedWorkOrder;
        public WorkOrder SelectedWorkOrder
        {
            get { return selectedWorkOrder; }
            set
            {
                // Picking the same work order again keeps the current lines. Any other value, null
                // included, clears them first.
                if (selectedWorkOrder == value) return;
                selectedWorkOrder = value;
                resetWorkOrder();
                if (selectedWorkOrder != null)
                    confirmWorkOrder(selectedWorkOrder);
            }
        }

        void confirmWorkOrder(WorkOrder item)
        {
            // MINLinesVM.CreateLine reads the issue and return notes of each line for the balance.
            WorkOrder wo = WOSearch.Service.GetItemById(item.Id, "WorkOrderLines.MaterialIssueNoteLines.MaterialIssueNote", "WorkOrderLines.MaterialReturnNoteLines.MaterialReturnNote");
            Model.WorkOrderId = wo.Id;
            Model.WOID = wo.DocumentId;
            wo.WorkOrderLines.ToList().ForEach(x => MINLines.CreateLine(x));
        }

        void resetWorkOrder()
        {
            Model.WOID = string.Empty;
            Model.MaterialIssueNoteLines.Clear();
            // Both the entity's lines and the view model lines are cleared, so neither keeps lines
            // from the previous order.
            MINLines.Lines.Clear();
        }

        protected override void onModelChanged(MaterialIssueNote model)
        {
            MINLines.Model = model;
        }

        protected override bool preSave(out bool isNew)
        {
            // Each line's WorkOrderLine reference is dropped before the base save, so the lines
            // are saved without the loaded work order line objects attached.
            Model.MaterialIssueNoteLines.ToList().ForEach(x => { x.WorkOrderLine = null; });
            return base.preSave(out isNew);
        }
    }
}
