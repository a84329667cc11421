/*
 * Keeps a WorkOrder's WorkOrderLines and the view model collection Lines in step: setting Model
 * rebuilds Lines sorted by Order, and adding or removing changes both lists. Line numbers in No
 * count only lines that have one, and removal renumbers those from 1 in Order sequence.
 */
namespace Grassland.MRP.Applications
{
    using Grassland.Declarative;
    using Grassland.Enterprise.Domain;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Grassland.Applications;

    [QuickPropertyChanged]
    public class WorkOrderLinesVM : ChildLinesVM<WorkOrderLineVM>, INotifyPropertyChangedAmendment
    {
        private WorkOrder model;

        public WorkOrder Model
        {
            get { return model; }
            set
            {
                model = value;

                // Replaces the whole collection; a null model throws from the Select call.
                Lines = new ObservableCollection<WorkOrderLineVM>(
                    model.WorkOrderLines
                        .Select(x => new WorkOrderLineVM(x))
                        .OrderBy(x => x.Model.Order)
                );

                RaisePropertyChanged(() => this.Model);
            }
        }

        protected override void add()
        {
            addLine();
        }

        protected override void Remove(WorkOrderLineVM item)
        {
            Lines.Remove(item);

            Model.WorkOrderLines.Remove(item.Model);

            // Example: numbered lines with Order 1, 2, 3 and No 1, 2, 3; removing the second
            // leaves No 1 and 2.
            var numberedLines = Model.WorkOrderLines
                .Where(x => x.No != null)
                .OrderBy(x => x.Order)
                .ToList();

            numberedLines.ForEach(x => x.No = numberedLines.IndexOf(x) + 1);
        }

        private WorkOrderLineVM addLine()
        {
            var newLine = new WorkOrderLine()
            {
                No = Model.WorkOrderLines.Where(x => x.No != null).Count() + 1
            };

            Model.WorkOrderLines.Add(newLine);

            var result = new WorkOrderLineVM(newLine);

            Lines.Add(result);

            return result;
        }

        public WorkOrderLineVM CreateLine(BillOfMaterialLine bomLine)
        {
            var workOrderLine = addLine();

            workOrderLine.Model.ItemCode = bomLine.ItemCode;
            workOrderLine.Model.Name = bomLine.Name;
            workOrderLine.Model.Unit = bomLine.Unit;
            // Copies the bill line's own quantity; the order quantity is applied by
            // WorkOrderEditVM when its Quantity is next set.
            workOrderLine.Model.Quantity = bomLine.Quantity;
            workOrderLine.Model.BillOfMaterialLineId = bomLine.Id;
            // Keeping the bill line object lets WorkOrderEditVM rescale this line until preSave
            // clears it.
            workOrderLine.Model.BillOfMaterialLine = bomLine;

            return workOrderLine;
        }

        public virtual void OnPropertyChanged(string propertyName) { RaisePropertyChanged(propertyName); }
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }
    }
}
