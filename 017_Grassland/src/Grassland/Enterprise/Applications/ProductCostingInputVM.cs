/*
 * Holds the Product for a costing input form and raises change notification whenever the product
 * reference is replaced.
 */
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.ViewModel;

namespace Grassland.Enterprise.Applications
{
    public class ProductCostingInputVM : NotificationObject
    {
        private Product model;
        public Product Model
        {
            get { return model; }
            set { model = value;
                this.RaisePropertyChanged(() => Model);
            }
        }
    }
}
