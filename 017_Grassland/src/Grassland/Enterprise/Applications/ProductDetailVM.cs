/*
 * A form extension that edits a product's Duration and MinimumOrder, which are stored as dynamic
 * properties on the Product rather than as typed fields. Each field is active only if its
 * enterprise configuration flag was on when the extension was constructed. SetModel reads the
 * enabled values out of the product, and SavingModel writes them back, so a disabled field is
 * neither loaded nor overwritten.
 */
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;

namespace Grassland.Enterprise.Applications
{
    public class ProductDetailVM : NotificationObject, IFormExtension
    {
        private Product model;

        public ProductDetailVM(IConfigurationManager configurationManager)
        {
            EnableMinimumOrder = configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.Detail.EnableMinimumQuantity);
            EnableDuration = configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.Field.Duration);
        }
        public string ViewName { get { return "Detail"; } }
        public double Duration { get; set; }
        public int MinimumOrder { get; set; }
        public CommissionType CommissionType { get; set; }
        public bool EnableMinimumOrder { get; set; }
        public bool EnableDuration { get; set; }
        public Product Model
        {
            get { return model; }
            set
            {
                model = value;
                this.RaisePropertyChanged(() => Model);
            }
        }

        public void ModelSaved<T>(T model)
        {

        }

        public void SavingModel<T>(T model)
        {
            // The as cast turns a non-Product argument into null, and the enabled branches below
            // then dereference it.
            Product product = model as Product;
            // Keys written here match the ones read in SetModel, so a saved value comes back on
            // the next load.
            if (EnableDuration)
                product.Dynamic.SetProperty("Duration", Duration);
            if (EnableMinimumOrder)
                product.Dynamic.SetProperty("MinimumOrder", MinimumOrder);
        }

        public void SetModel<T>(T model)
        {
            Model = model as Product;
            if (EnableDuration)
                Duration = Model.Dynamic.GetProperty<double>("Duration");
            if (EnableMinimumOrder)
                MinimumOrder = Model.Dynamic.GetProperty<int>("MinimumOrder");
        }
    }

}
