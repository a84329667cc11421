/*
 * Edits a material return note that is linked to a work order. Choosing a work order clears the
 * existing lines, loads the work order with its related issue, return and bill-of-material data,
 * copies its id and document number onto the note, and has MRNLines create one line per work order
 * line. Clearing the selection blanks the work order number and the note's lines.
 */
using System.Linq;
using Grassland.Applications;
using Grassland.Declarative;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using ObsaLin.Common;

namespace Grassland.MRP.Applications
{
    [QuickPropertyChanged]
    public class MRNEditVM : GrasslandEditVM<MaterialReturnNote>
    {
        [Dependency]
        public WorkOrderSearch WOSearch { get; set; }
        [Dependency]
        public MRNLinesVM MRNLines { get; set; }

        WorkOrder selectedWorkOrder;
        public WorkOrder SelectedWorkOrder
        {
            get { return selectedWorkOrder; }
            set
            {
                // Assigning the same work order again returns early, so lines the user has already
                // edited are not wiped.
                if (selectedWorkOrder == value) return;
                selectedWorkOrder = value;
                if (selectedWorkOrder == null)
                    resetWorkOrder();
                else
                {
                    // Both the note's lines and the lines view model's list are cleared, so lines
                    // from a previously chosen work order do not remain.
                    Model.MaterialReturnNoteLines.Clear();
                    MRNLines.Lines.Clear();
                    confirmWorkOrder(selectedWorkOrder);
                }
            }
        }

        void confirmWorkOrder(WorkOrder item)
        {
            // Loads the full work order by id rather than using the search result, so each line
            // carries its issue notes, return notes and bill-of-material material.
            WorkOrder wo = WOSearch.Service.GetItemById(item.Id, "WorkOrderLines.MaterialIssueNoteLines.MaterialIssueNote", "WorkOrderLines.MaterialReturnNoteLines.MaterialReturnNote", "WorkOrderLines.BillOfMaterialLine.Material");
            Model.WorkOrderId = wo.Id;
            Model.WOID = wo.DocumentId;
            wo.WorkOrderLines.ToList().ForEach(x =>
            {
                MRNLines.CreateLine(x);
            });
        }

        void resetWorkOrder()
        {
            Model.WOID = string.Empty;
            Model.MaterialReturnNoteLines.Clear();
        }

        protected override void onModelChanged(MaterialReturnNote model)
        {
            // Keeps the lines view model pointed at whichever note is currently being edited.
            MRNLines.Model = model;
        }

        protected override bool preSave(out bool isNew)
        {
            // Detaches each line from its loaded work order line object before the base save runs.
            Model.MaterialReturnNoteLines.ToList().ForEach(x => { x.WorkOrderLine = null; });
            return base.preSave(out isNew);
        }
    }
}
