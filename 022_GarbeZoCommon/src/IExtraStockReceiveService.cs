/*
 * WCF contract: one operation takes a stock receive id and returns that record.
 */
using System.ServiceModel;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Common
{
    [ServiceContract]
    public interface IExtraStockReceiveService
    {
        [OperationContract]
        StockReceive StockReceiveProcessed(int stockReceiveId);
    }
}
