/*
 * Edits a work order whose lines are copied from a chosen bill of material and scaled by the order
 * quantity. Choosing a bill clears the order's reference, product name and lines, then loads the
 * bill with its lines and creates one work order line per bill line through WorkOrderLinesVM.
 * Loading a model hands it to the lines view model and syncs Quantity. Saving writes Quantity back
 * and detaches the bill line objects.
 */
namespace Grassland.MRP.Applications
{
    using Grassland.Applications;
    using ObsaLin.Common;
    using Grassland.Declarative;
    using Grassland.Enterprise.Domain;
    using Grassland.Foundation;
    using Microsoft.Practices.Unity;
    using System.Linq;
    using System.Linq.Expressions;

    [QuickPropertyChanged]
    public class WorkOrderEditVM : GrasslandEditVM<WorkOrder>, INotifyPropertyChangedAmendment
    {
        [Dependency]
        public BOMSearchVM BOMSearch { get; set; }
        [Dependency]
        public IServiceBase<Product> Products { get; set; }
        [Dependency]
        public WorkOrderLinesVM WorkOrderLines { get; set; }

        private int quantity;

        public int Quantity
        {
            get { return quantity; }
            set
            {
                quantity = value;
                RaisePropertyChanged(() => this.Quantity);
                // Each set rescales the lines; the constructor's set runs while the injected
                // WorkOrderLines property is still null, which updateQuantity checks for.
                updateQuantity();
            }
        }

        public WorkOrderEditVM()
        {
            includes = new string[] { "WorkOrderLines.BillOfMaterialLine" };

            Quantity = 1;
        }

        private void updateQuantity()
        {
            if (WorkOrderLines != null)
            {
                WorkOrderLines.Lines
                    .ToList()
                    .ForEach(x =>
                    {
                        // Lines with no bill line keep their quantity. Example: bill line quantity
                        // 3 and Quantity 4 give a line quantity of 12.
                        if (x.Model.BillOfMaterialLine != null)
                             x.Model.Quantity = x.Model.BillOfMaterialLine.Quantity * Quantity;
                    });
            }
        }

        private BillOfMaterial selectedBillOfMaterial;

        public BillOfMaterial SelectedBillOfMaterial
        {
            get { return selectedBillOfMaterial; }
            set
            {
                // Reassigning the same bill does nothing, so existing lines and edits are kept.
                if (selectedBillOfMaterial == value) return;
                selectedBillOfMaterial = value;

                // Both branches clear the current lines; only a non-null bill then fills them
                // again.
                if (selectedBillOfMaterial != null)
                {
                    resetBillOfMaterial();
                    confirmBillOfMaterial(selectedBillOfMaterial);
                }
                else
                {
                    resetBillOfMaterial();
                }
            }
        }

        private void resetBillOfMaterial()
        {
            Model.BillOfMaterialReferenceID = string.Empty;
            Model.ProductName = string.Empty;

            WorkOrderLines.Lines.Clear();
            Model.WorkOrderLines.Clear();
        }

        private void confirmBillOfMaterial(BillOfMaterial selectedBillOfMaterial)
        {
            Model.BillOfMaterialId = selectedBillOfMaterial.Id;
            Model.BillOfMaterialReferenceID = selectedBillOfMaterial.ReferenceID;

            if (selectedBillOfMaterial.ProductId != null)
                Model.ProductName = Products.GetItemById(selectedBillOfMaterial.ProductId.Value, null).Name;

            // Loads the bill again with BillOfMaterialLines and copies each line in the order of
            // the returned collection.
            var billOfMaterialWithLines = BOMSearch.Service.GetItemById(selectedBillOfMaterial.Id, "BillOfMaterialLines");

            billOfMaterialWithLines.BillOfMaterialLines.ToList().ForEach(x => WorkOrderLines.CreateLine(x));
        }

        protected override void onModelChanged(WorkOrder model)
        {
            // Has to run before Quantity is set, so the rescale acts on this order's lines.
            WorkOrderLines.Model = model;

            Quantity = model.Quantity;
            // Sets the field, not the property, so loading an order does not clear and rebuild its
            // saved lines.
            selectedBillOfMaterial = model.BillOfMaterial;
        }

        protected override bool preSave(out bool isNew)
        {
            // Only the BillOfMaterialLineId keeps each saved line linked to its bill line; after
            // this, updateQuantity no longer rescales these lines.
            Model.WorkOrderLines
                .ToList()
                .ForEach(x => x.BillOfMaterialLine = null);
            Model.Quantity = Quantity;

            // The base call decides isNew, so the status can only be set after it.
            var success = base.preSave(out isNew);
            // New orders start Confirmed.
            if (isNew)
                Model.Status = WorkOrderStatus.Confirmed;
            return success;
        }

        public virtual void OnPropertyChanged(string propertyName) { RaisePropertyChanged(propertyName); }
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }
    }
}
