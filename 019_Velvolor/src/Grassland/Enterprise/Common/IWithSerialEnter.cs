/*
 * Contract for items needing serials entered: dynamic storage, required serial count, product id,
 * refresh.
 */
using Grassland.Foundation;
using System.ServiceModel;

namespace Grassland.Enterprise.Common
{
    public interface IWithSerialEnter
    {
        IDynamic DynamicStorage { get; }
        int SerialQuantityRequired { get; }

        void RefreshSerialRequirement();

        int ProductId { get;}
    }
}
