/*
 * Like the serial-entry contract, but exposes the selected Product object instead of a product id.
 */
using Grassland.Enterprise.Domain;
using Grassland.Foundation;

namespace Grassland.Enterprise.Common
{
    public interface IWithSerialSelect
    {
        IDynamic DynamicStorage { get; }
        int SerialQuantityRequired { get; }
        Product SelectedProduct { get; }

        void RefreshSerialRequirement();
    }
}
