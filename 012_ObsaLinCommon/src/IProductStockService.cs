/*
 * WCF contract for product stock movements. Most operations take a product or its id, a StockUnit
 * for the quantity or cost, and an EntityLink to the document behind the movement, and they return
 * the resulting Product. CheckStock validates a whole document's units before any of them are
 * posted. Transfers are split into two calls: an out call that names the destination store and a
 * transfer line id, and an in call that takes a transfer line id.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Domain;
using Grassland.Domain;

namespace ObsaLin.Common
{
    [ServiceContract]
    public interface IProductStockService
    {
        /// <summary>
        /// Adjustments pass the prior value as a plain number and the new value as a StockUnit,
        /// together with a free-text remark.
        /// </summary>
        [OperationContract]
        Product AdjustQuantity(Product model, double previousQuantity, StockUnit newQuantity, string remark);
        [OperationContract]
        Product AdjustCost(Product model, decimal previousCost, StockUnit newCost, string remark);
        [OperationContract]
        Product StockTake(int productId, double expectedquantity, StockUnit actualquantity, EntityLink docLink, string remark);

        /// <summary>
        /// Refuses a document before any of its lines is posted, when its lines together ask a
        /// store for more than it holds or name a serial it does not hold (a sale may, with unrestricted checkout).
        /// </summary>
        [OperationContract]
        void CheckStock(List<StockUnit> units, bool sale = false);

        [OperationContract]
        Product Purchase(Product model, StockUnit unit, EntityLink docLink);
        [OperationContract]
        Product Sales(Product model, StockUnit unit, EntityLink docLink);

        /// <summary>
        /// A sales return links both the base document it is made against and the return document
        /// itself. Voiding works either on a whole document link or on one product's unit.
        /// </summary>
        [OperationContract]
        Product SalesReturn(int productId, StockUnit unit, EntityLink baseDoc, EntityLink docLink);
        [OperationContract]
        void VoidReturn(EntityLink docLink);
        [OperationContract]
        void VoidReturnByProduct(int productId, StockUnit unit, EntityLink docLink);

        [OperationContract]
        Product StockReceive(int productId, StockUnit unit, EntityLink docLink);
        [OperationContract]
        Product StockIssue(int productId, StockUnit unit, EntityLink docLink);
        [OperationContract]
        Product ProductStockTransferOut(int productId, StockUnit unit, int destinationStoreId, int transferLineId, EntityLink docLink);
        [OperationContract]
        void ProductStockTransferIn(int stockTransferLineId, EntityLink entityLink);

        [OperationContract]
        Product MaterialReturn(int productId, StockUnit unit, EntityLink docLink);
        [OperationContract]
        Product MaterialIssue(int materialId, StockUnit unit, EntityLink docLink);
        [OperationContract]
        Product IndirectMaterialIssue(int rawMaterialId, StockUnit unit, EntityLink docLink);

        [OperationContract]
        Product Produce(int productId, StockUnit unit, EntityLink docLink);

        [OperationContract]
        void Unpack(Stock stock, EntityLink docLink);
    }
}
