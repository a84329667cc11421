/*
 * Holds one ProductOptionData for the option list, without change notification.
 */
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Enterprise.Domain;

namespace Grassland.Enterprise.Applications
{
    public class ProductOptionVM
    {
        public ProductOptionVM(ProductOptionData data)
        {
            Model = data;
        }

        public ProductOptionData Model { get; set; }
    }
}
