/*
 * Wraps one issue note line for editing. Choosing a raw material copies its id, item code, name
 * and typical unit onto the line and looks up how much stock exists for it; clearing the choice
 * blanks those fields. StockQuantity holds the summed quantity of the matching StockUnit records.
 * The edit screen compares that value with the line quantity before saving.
 */
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Common;
using Grassland.Declarative;
using Microsoft.Practices.Prism.Events;
using Grassland.Applications;

namespace Grassland.MRP.Applications
{
    [QuickPropertyChanged]
    public class IMINLineVM : ChildLineVM<IndirectMaterialIssueNoteLine>, INotifyPropertyChangedAmendment
    {
        [Dependency]
        public ICollectionService<StockUnit> StockUnits { get; set; }

        /// <summary>
        /// Lines are created with new by IMINLinesVM, so Unity does not inject the stock service
        /// here. It has to be passed in explicitly.
        /// </summary>
        public IMINLineVM(IndirectMaterialIssueNoteLine line, ICollectionService<StockUnit> stockUnits) : base(line)
        {
            StockUnits = stockUnits;
        }

        public Product SelectedRawMaterial
        {
            get { return Model.RawMaterial; }
            set
            {
                // Choosing the same product again does nothing: there is no stock lookup and no
                // change notification.
                if (Model.RawMaterial == value) return;
                Model.RawMaterial = value;
                if (Model.RawMaterial != null)
                {
                    confirmRawMaterial(Model.RawMaterial);
                }
                else
                {
                    resetRawMaterial();
                }
                RaisePropertyChanged<Product>(() => SelectedRawMaterial);
            }
        }

        private void resetRawMaterial()
        {
            Model.RawMaterialId = null;
            Model.ItemCode = string.Empty;
            Model.Name = string.Empty;
            Model.Unit = string.Empty;
        }
        private void confirmRawMaterial(Product product)
        {
            Model.RawMaterialId = product.Id;
            Model.ItemCode = product.ItemCode;
            Model.Name = product.Name;
            Model.Unit = product.TypicalUnit;
            // The stock lookup runs only when a product is chosen, not when the line view model is
            // first built.
            loadRawMaterialQuantity(product.Id);
        }

        private void loadRawMaterialQuantity(int rawMaterialId)
        {
            Microsoft.Practices.Prism.UriQuery conditions = new Microsoft.Practices.Prism.UriQuery();
            conditions.Add("productId", rawMaterialId.ToString());
            // The filter is sent as a query string of the form productId=<id>.
            var stocks = StockUnits.GetCollection(conditions.ToString());
            // All matching stock units are added together. For example, units of 3 and 4.5 give
            // 7.5.
            StockQuantity = stocks.Sum(y => y.Quantity) ?? 0;
        }


        [RaiseChanged]
        public double? StockQuantity { get; set; }

        public virtual void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }
    }
}
