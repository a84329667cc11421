/*
 * Wraps one WorkOrderRequestLine for editing in a grid row, with a product lookup. The model's
 * PropertyChanged event copies ItemCode into Query's search text. The auto-complete binds
 * SelectedProductId directly to the model's ProductId. Choosing a product fills the line's
 * Description and Quantity, and clearing the choice blanks them.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Enterprise.Domain;
using Grassland.MRP.Common;
using Grassland.Enterprise.Domain.EnterpriseData;
using Microsoft.Practices.Prism.Commands;
using Grassland.Declarative;
using Grassland.Foundation.DTO;

namespace Grassland.MRP.Applications
{
    public class WorkOrderRequestLineEditVM : NotificationObject
    {
        public WorkOrderRequestLineEditVM()
        {
            Model = new WorkOrderRequestLine();
            // The lookup returns five results per page, searching by item code and starting from
            // the new line's ItemCode.
            Query = new QueryModel() { PageSize = 5, SearchText = Model.ItemCode, Type = "ItemCode" };
            Model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Model_PropertyChanged);
        }

        void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ItemCode")
                Query.SearchText = Model.ItemCode;
        }

        public WorkOrderRequestLine Model { get; set; }
        [AutoComplete(TextBinding = "Model.ItemCode")]
        public int? SelectedProductId
        {
            get { return Model.ProductId; }
            set
            {
                Model.ProductId = value;
                RaisePropertyChanged(() => SelectedProductId);
            }
        }

        public QueryModel Query { get; set; }

        private Product selectedProduct;
        public Product SelectedProduct
        {
            get { return selectedProduct; }
            set
            {
                selectedProduct = value;
                // A null product resets the line, and any other value fills it from the product.
                if (selectedProduct != null)
                    confirmProduct(selectedProduct);
                else
                    resetProduct();
                RaisePropertyChanged(() => SelectedProduct);
            }
        }

        private void resetProduct()
        {
            Model.Description = string.Empty;
            Model.Quantity = 0.0;
        }

        private void confirmProduct(Product selectedProduct)
        {
            Model.Description = selectedProduct.Name;
            if (string.IsNullOrEmpty(Model.Description))
                Model.Description = string.Empty;
            // Name "Bolt" and Description "M6" give "Bolt", a newline, then "M6"; a null or empty
            // name leaves the text starting with the newline.
            Model.Description += System.Environment.NewLine + selectedProduct.Description;
            // Picking a product sets quantity 1, and clearing it sets 0.
            Model.Quantity = 1;
        }
    }
}
