/*
 * Supplies a ProductOptionEditVM with three option values numbered 1, 2 and 3. A fresh instance is
 * built on every read of WorkingModel.
 */
namespace Grassland.Enterprise.Applications
{
    public class ProductOptionEditVSample
    {
        public ProductOptionEditVM WorkingModel { get {
            var r = new ProductOptionEditVM();
            r.Options = new System.Collections.ObjectModel.ObservableCollection<ProductOptionValueEditVM>();
            r.Options.Add(new ProductOptionValueEditVM() { No = 1});
            r.Options.Add(new ProductOptionValueEditVM() { No = 2 });
            r.Options.Add(new ProductOptionValueEditVM() { No = 3 });
            return r;
        } }
    }
}
