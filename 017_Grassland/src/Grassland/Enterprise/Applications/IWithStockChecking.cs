/*
 * Lets a type expose an IStockQuantityChecking line through one read-only property.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain;

namespace Grassland.Enterprise.Applications
{
    public interface IWithStockChecking
    {
        IStockQuantityChecking StockCheckingLine { get; }
    }
}
