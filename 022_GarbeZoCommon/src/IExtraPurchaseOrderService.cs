/*
 * WCF contract: one operation takes a purchase order id and returns the order.
 */
using System.ServiceModel;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Common
{
    [ServiceContract]
    public interface IExtraPurchaseOrderService
    {
        [OperationContract]
        PurchaseOrder PurchaseOrderStockReceived(int purchaseOrderId);
    }
}
