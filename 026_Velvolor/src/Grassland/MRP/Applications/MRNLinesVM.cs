/*
 * Keeps the lines of a material return note as view models, in step with the note's
 * MaterialReturnNoteLines collection. Setting Model rebuilds Lines from the note's lines, sorted
 * by Order, and gives each line view model the injected WorkOrderLines and StockUnits services.
 * Adding, removing and CreateLine each change both the note collection and Lines, so the two hold
 * the same lines. New lines are numbered after the numbered ones, and removal renumbers what
 * remains.
 */
namespace Grassland.MRP.Applications
{
    using Grassland;
    using Grassland.Declarative;
    using Grassland.Domain;
    using Grassland.Enterprise.Applications;
    using Grassland.Enterprise.Domain;
    using Grassland.Enterprise.Domain.DTO;
    using Grassland.Foundation;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;
    using Grassland.Applications;

    [QuickPropertyChanged]
    public class MRNLinesVM: ChildLinesVM<MRNLineVM>
    {
        /// <summary>
        /// Both services are passed to each line view model as they stand when that view model is
        /// built.
        /// </summary>
        [Dependency]
        public IServiceBase<WorkOrderLine> WorkOrderLines { get; set; }
        [Dependency]
        public ICollectionService<StockUnit> StockUnits { get; set; }
        MaterialReturnNote model;
        public MaterialReturnNote Model
        {
            get { return model; }
            set
            {
                model = value;
                // Replaces Lines as a whole rather than editing it; a null Model throws here when
                // its lines are read.
                this.Lines = new ObservableCollection<MRNLineVM>(from x in model.MaterialReturnNoteLines
                    select new MRNLineVM(x,this.WorkOrderLines,this.StockUnits) 
                    into y orderby y.Model.Order select y);
                this.RaisePropertyChanged(() => this.Model);
            }
        }

        /// <summary>
        /// Base-class hook for adding a blank line; the view model that addLine returns is not used
        /// here.
        /// </summary>
        protected override void add() 
        {
            addLine();
        }

        protected override void Remove(MRNLineVM item)
        {
            // Lines is changed first so the renumbering below no longer sees the removed line.
            this.Lines.Remove(item);
            this.Model.MaterialReturnNoteLines.Remove(item.Model);
            // Renumbers only lines that already have a No, in list sequence, closing the gap:
            // removing No 2 of 1,2,3 leaves 1,2.
            List<MaterialReturnNoteLine> numberedLines= (from x in this.Lines where x.Model.No.HasValue select x.Model).ToList();
            numberedLines.ForEach(x => x.No = numberedLines.IndexOf(x) + 1);
        }

        private MRNLineVM addLine()
        { 
           // Counts only lines that have a No: with Nos 1 and 2 plus one unnumbered line, the new
           // line gets 3.
           var line = new MaterialReturnNoteLine() {No = (from x in this.Model.MaterialReturnNoteLines where x.No.HasValue select x).Count() + 1 };
           this.Model.MaterialReturnNoteLines.Add(line);
           var lineVm = new MRNLineVM(line,this.WorkOrderLines,this.StockUnits);
           this.Lines.Add(lineVm);
           return lineVm;
        }

        public MRNLineVM CreateLine(WorkOrderLine woLine)
        {
            // The new line is already in both collections before its fields are filled in from the
            // work order line.
            MRNLineVM vm = addLine();
            vm.Model.ItemCode = woLine.ItemCode;
            vm.Model.Name = woLine.Name;
            vm.Model.Unit = woLine.Unit;
            // Counts only lines of processed issue notes; with none, Sum yields 0.
            vm.Model.QuantityIssued = woLine.MaterialIssueNoteLines.Where(x => x.MaterialIssueNote.Status == MaterialIssueNoteStatus.Processed).Sum(x => x.Quantity);
            vm.Model.QuantityRequired = woLine.Quantity;
            // Sets both the key and the reference, so they point to the same work order line.
            vm.Model.WorkOrderLineId = woLine.Id;
            vm.Model.WorkOrderLine = woLine;
            // The line returns its work order line's material, as MINLineVM issues it by default.
            vm.Model.RawMaterialId = woLine.BillOfMaterialLine.Material.ProductId;
            return vm;
        }

    }
}
