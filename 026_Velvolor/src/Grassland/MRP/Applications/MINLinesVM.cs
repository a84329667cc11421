/*
 * Keeps the editable line view models of a material issue note in step with the note's own line
 * collection. Assigning Model rebuilds Lines from MaterialIssueNoteLines, sorted by Order, and
 * hands the injected services to each line. Adding, removing and CreateLine change both
 * collections together, which keeps them matching. CreateLine also prefills a new line from a work
 * order line.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Microsoft.Practices.ObjectBuilder2;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Grassland.Foundation;
using Grassland.Declarative;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Domain;

using Microsoft.Practices.Prism;
using Grassland.Applications;

namespace Grassland.MRP.Applications
{
    [QuickPropertyChanged]
    public class MINLinesVM : ChildLinesVM<MINLineVM>
    {
        [Dependency]
        public IServiceBase<WorkOrderLine> WorkOrderLines { get; set; }

        [Dependency]
        public ICollectionService<StockUnit> StockUnits { get; set; }

        private MaterialIssueNote model;
        public MaterialIssueNote Model
        {
            get
            {
                return model;
            }
            set
            {
                // The services must already be injected before Model is set, because each line
                // view model receives them at construction.
                model = value;
                // Sorting applies only to Lines; the model's collection keeps its own sequence.
                Lines = new ObservableCollection<MINLineVM>(
                    model
                    .MaterialIssueNoteLines
                    .Select(x => new MINLineVM(x, WorkOrderLines, StockUnits))
                    .OrderBy(x => x.Model.Order)
                    );
                RaisePropertyChanged(() => Model);
            }
        }

        protected override void add()
        {
            addLine();
        }

        protected override void Remove(MINLineVM item)
        {
            // Both removals are needed: Lines drives the view, while MaterialIssueNoteLines is
            // what the note itself holds.
            Lines.Remove(item);
            Model.MaterialIssueNoteLines.Remove(item.Model);
            // Remaining numbered lines are renumbered 1..n in list sequence; with numbers 1,2,3
            // and line 2 removed, line 3 becomes 2. Unnumbered lines keep a null No.
            var numberedLines = Lines.Select(x => x.Model).Where(x => x.No.HasValue).ToList();
            numberedLines.ForEach(x => x.No = numberedLines.IndexOf(x) + 1);
        }

        private MINLineVM addLine()
        {
            // The new No is one past the count of numbered lines, so three numbered lines give 4;
            // this fits Remove's renumbering only while the numbered lines run 1..n.
            var line = new MaterialIssueNoteLine()
            {
                No = Model.MaterialIssueNoteLines.Count(x => x.No.HasValue) + 1
            };
            // The line goes into the note first, then a view model wraps it and is appended to the
            // end of Lines, whatever its Order.
            Model.MaterialIssueNoteLines.Add(line);
            var vm = new MINLineVM(line, WorkOrderLines, StockUnits);
            Lines.Add(vm);
            return vm;
        }

        public MINLineVM CreateLine(WorkOrderLine woLine)
        {
            var vm = addLine();
            // Copies code, name and unit from the work order line so the issue line describes the
            // same item.
            vm.Model.ItemCode = woLine.ItemCode;
            vm.Model.Name = woLine.Name;
            vm.Model.Unit = woLine.Unit;
            // Balance is required quantity less processed issues less processed returns; 100 required,
            // 40 issued and 10 returned gives 50. Other notes are ignored. The result can go
            // below zero.
            vm.Model.QuantityBalance = woLine.Quantity  - woLine.MaterialIssueNoteLines.Where(x => x.MaterialIssueNote.Status == MaterialIssueNoteStatus.Processed).Sum(x => x.Quantity)
                - woLine.MaterialReturnNoteLines.Where(x=>x.MaterialReturnNote.Status== MaterialReturnNoteStatus.Processed).Sum(x=>x.Quantity);
            vm.Model.QuantityRequired = woLine.Quantity;
            // The quantity to issue starts at the full computed balance.
            vm.Model.Quantity = vm.Model.QuantityBalance;
            // These are set after the view model exists, so MINLineVM's change handler can load
            // the raw-material choices for this line.
            vm.Model.WorkOrderLineId = woLine.Id;
            vm.Model.WorkOrderLine = woLine;
            return vm;
        }

        /// <summary>
        /// Public entry for raising a change notification by name; it forwards to the base
        /// RaisePropertyChanged.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
        }

    }
}
