using Grassland.Enterprise.Domain;
using Grassland.Foundation;

namespace GarbeZo.Common
{
    /// <summary>
    /// The whole purchase order service: the generic data calls with the extra WCF operations, as the
    /// client's proxy (038) offers it.
    /// </summary>
    public interface IPurchaseOrderService : IServiceBase<PurchaseOrder>, IExtraPurchaseOrderService
    {
    }
}
