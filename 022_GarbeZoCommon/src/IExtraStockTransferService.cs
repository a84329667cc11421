/*
 * WCF contract with two remote operations, each taking an int and returning a StockTransfer.
 */
using Grassland.Enterprise.Domain;
using System.ServiceModel;

namespace GarbeZo.Common
{
    [ServiceContract]
    public interface IExtraStockTransferService
    {
        [OperationContract]
        StockTransfer StockTransferOut(int p);

        [OperationContract]
        StockTransfer StockTransferIn(int stockTransferId);
    }
}
