using Grassland.Enterprise.Domain;
using Grassland.Foundation;

namespace GarbeZo.Common
{
    /// <summary>
    /// The whole stock receive service: the generic data calls with the extra WCF operations, as the
    /// server's StockXxxService and the client's proxy both offer it.
    /// </summary>
    public interface IStockReceiveService : IServiceBase<StockReceive>, IExtraStockReceiveService
    {
    }
}
