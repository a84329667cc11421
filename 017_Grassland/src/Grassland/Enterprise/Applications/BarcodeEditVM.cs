/*
 * Wraps one Product for a barcode editing view, announcing replacement of the whole Product to
 * bindings.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation.ViewModels;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

namespace Grassland.Enterprise.Applications
{
    public class BarcodeEditVM : NotificationObject
    {
        private Product model;
        public Product Model
        {
            get
            {
                return model;
            }
            set
            {
                // Only swapping the instance is announced; changes inside the Product raise
                // nothing here.
                model = value;
                RaisePropertyChanged(() => Model);
            }
        }
    }
}
