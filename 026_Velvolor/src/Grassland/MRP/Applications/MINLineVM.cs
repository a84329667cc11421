/*
 * Wraps one material issue note line for editing and offers the raw materials it can draw from.
 * When the line gets a WorkOrderLineId, it loads that work order line's bill-of-material material
 * plus its substitutions, totals stock per product, and exposes the result as RawMaterialSelection
 * with the first item preselected. Picking a SelectedRawMaterial writes that product's id back to
 * the line's RawMaterialId. The two services come from the constructor and can also be set by
 * property injection.
 */
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;
using Microsoft.Practices.ObjectBuilder2;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Grassland.Foundation;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Domain;

using Microsoft.Practices.Prism;
using Grassland.Applications;

namespace Grassland.MRP.Applications
{
    [QuickPropertyChanged]
    public class MINLineVM : ChildLineVM<MaterialIssueNoteLine>
    {
        [Dependency]
        public IServiceBase<WorkOrderLine> WorkOrderLines { get; set; }
        [Dependency]
        public ICollectionService<StockUnit> StockUnits { get; set; }

        public MINLineVM(MaterialIssueNoteLine line, IServiceBase<WorkOrderLine> workOrderLines, ICollectionService<StockUnit> stockUnits)
            : base(line)
        {
            this.WorkOrderLines = workOrderLines;
            this.StockUnits = stockUnits;

            
            // Listening to the line itself means that setting WorkOrderLineId, as
            // MINLinesVM.CreateLine does after building this view model, starts the raw-material
            // lookup when the model raises that change.
            Model.PropertyChanged += Model_PropertyChanged;
        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName=="WorkOrderLineId")
            {
                // A cleared WorkOrderLineId leaves the previous selection and RawMaterialId in
                // place.
                if(Model.WorkOrderLineId.HasValue) loadRawMaterialSelection();
            }
        }

        private List<RawMaterialSelectionItem> rawMaterialSelection;

        [RaiseChanged()]
        public List<RawMaterialSelectionItem> RawMaterialSelection {
            get { return rawMaterialSelection; }
            // The previous list is read before assignment so the change notification can carry
            // both the old and the new value.
            set { var old = RawMaterialSelection; rawMaterialSelection = value; this.OnQuickPropertyChanged(x => x.RawMaterialSelection, old, value, x => x.RawMaterialSelection); }
        }

        [RaiseChanged()]
        private RawMaterialSelectionItem selectedRawMaterial;

        public RawMaterialSelectionItem SelectedRawMaterial
        {
            get { return selectedRawMaterial; }
            set
            {
                selectedRawMaterial = value;
                // Setting null clears the selection but leaves Model.RawMaterialId unchanged.
                if (selectedRawMaterial != null) Model.RawMaterialId = selectedRawMaterial.RawMaterial.Id;
                RaisePropertyChanged(() => SelectedRawMaterial);
            }
        }

        private void loadRawMaterialSelection()
        {
            // Eager-loads the main material's product and each substitution's product, so the
            // navigation walked below is available.
            var woLine = WorkOrderLines.GetItemById(Model.WorkOrderLineId, new string[] { "BillOfMaterialLine.Material.Product", "BillOfMaterialLine.Material.Substitutions.Product"});
            var units = new List<Product>();
            // The main material goes first, which makes it the default pick below; substitutes
            // follow in their stored order.
            units.Add(woLine.BillOfMaterialLine.Material.Product);
            units.AddRange(woLine.BillOfMaterialLine.Material.Substitutions.Select(x => x.Product));
            // Quantity is the sum of every stock unit returned for that product id, with no units
            // giving 0; units of 5 and 3 give 8. One stock query runs per product.
            var selection = units.Select(x => new RawMaterialSelectionItem() { RawMaterial = x, Quantity = this.StockUnits.GetCollection(new UriQuery()
            {
                {"productId",x.Id.ToString() }
            }.ToString()).Sum(y => y.Quantity).GetValueOrDefault() });
            // ToList runs the lazy projection once, so the list and the first-item pick share the
            // same items.
            RawMaterialSelection = selection.ToList();
            if(RawMaterialSelection.Any())
            {
                // Goes through the setter so RawMaterialId is written as well.
                SelectedRawMaterial = RawMaterialSelection.First();
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            base.RaisePropertyChanged(propertyName);
        }
    }


    /// <summary>
    /// Pairs a candidate product with its total stock-unit quantity for the raw-material choice.
    /// </summary>
    public class RawMaterialSelectionItem
    {
        public Product RawMaterial { get; set; }
        public double Quantity { get; set; }
    }
}
