/*
 * Edits one work order request together with its ordered lines. Lines holds a line view model
 * around each WorkOrderRequestLine, filled and sorted by Order once the model arrives. The Add,
 * Remove, Up and Down commands change only that collection, then renumber every line's No and
 * Order from its position. preSave copies the final set of lines back onto the model's own line
 * collection before the base save runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Prism.Regions;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Grassland.Foundation.DTO;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Applications;
using System.Data.Entity;
using Grassland.Domain;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.EnterpriseData;
using System.Collections;
using Microsoft.Practices.Prism;

namespace Grassland.MRP.Applications
{
    [AutoCommands]
    public class WorkOrderRequestEditVM : WorkVM<WorkOrderRequest>
    {
        [RaiseChanged]
        public TrackableCollection<WorkOrderRequestLineEditVM> Lines { get; set; }
        public WorkOrderRequestEditVM()
        {
            Lines = new TrackableCollection<WorkOrderRequestLineEditVM>();
            includes = new string[] { "WorkOrderRequestLines" };
        }
        protected override void modelRetrieved(UriQuery query)
        {
            // Lines are sorted by the stored Order but not renumbered here, so gaps in Order stay
            // until a command calls updateLines.
            Lines = new TrackableCollection<WorkOrderRequestLineEditVM>(Model.WorkOrderRequestLines
                .Select(x => new WorkOrderRequestLineEditVM()
                {
                    Model = x
                })
                .OrderBy(x => x.Model.Order)
                );
        }
        protected override bool preSave(out bool isNew)
        {
            // Both differences are turned into lists before the model's collection is changed,
            // because Except is lazy and would otherwise enumerate the same collection it is
            // modifying.
            List<WorkOrderRequestLine> toRemove = Model.WorkOrderRequestLines.Except(Lines.Select(x => x.Model)).ToList();
            toRemove.ForEach(x => Model.WorkOrderRequestLines.Remove(x));
            IEnumerable<WorkOrderRequestLine> toAdd = Lines.Select(x => x.Model).Except(Model.WorkOrderRequestLines);
            toAdd.ToList().ForEach(x => Model.WorkOrderRequestLines.Add(x));

            return base.preSave(out isNew);
        }

        [AutoCommand]
        public void Add()
        {
            Lines.Add(new WorkOrderRequestLineEditVM());
            updateLines();
        }
        [AutoCommand]
        public void Remove(WorkOrderRequestLineEditVM item)
        {
            Lines.Remove(item);
            updateLines();
        }
        [AutoCommand]
        void removeMultiple(IList item)
        {
            // A null selection does nothing, and entries that are not line view models are skipped
            // by OfType.
            if (item != null)
            {
                List<WorkOrderRequestLineEditVM> selectedItems = item.OfType<WorkOrderRequestLineEditVM>().ToList();
                selectedItems.ForEach(x => Lines.Remove(x));
                updateLines();
            }
        }
        [AutoCommand]
        public void Up(WorkOrderRequestLineEditVM item)
        {
            int index = Lines.IndexOf(item);
            // canUp blocks this for the first line, where the target index would be -1.
            Lines.Move(index, index - 1);
            updateLines();
        }
        bool canUp(WorkOrderRequestLineEditVM item)
        {
            // False for a null item or the first line.
            return item == null ? false : Lines.IndexOf(item) == 0 ? false : true;
        }

        [AutoCommand]
        public void Down(WorkOrderRequestLineEditVM item)
        {
            int index = Lines.IndexOf(item);
            Lines.Move(index, index + 1);
            updateLines();
        }
        bool canDown(WorkOrderRequestLineEditVM item)
        {
            // False for a null item or the last line, where Move to Count would be out of range.
            return item == null ? false : Lines.IndexOf(item) == Lines.Count - 1 ? false : true;
        }

        /// <summary>
        /// Positions are 1-based: with lines A, B, C, moving C up gives A=1, C=2, B=3 for both No
        /// and Order.
        /// </summary>
        void updateLines()
        {
            List<WorkOrderRequestLineEditVM> lines = Lines.ToList();
            lines.ForEach(x =>
            {
                x.Model.No = lines.IndexOf(x) + 1;
                x.Model.Order = lines.IndexOf(x) + 1;
            });
        }
    }
}
