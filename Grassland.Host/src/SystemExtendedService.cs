/*
 * Each method resolves its service from the Unity container on every call, forwards the one id it
 * gets and returns the service's result unchanged. Because resolution happens per call, the
 * container's registered lifetime decides whether calls share a service instance. Goods received
 * notes use one service for both preparing and receiving, and stock transfers use one for both
 * their out and in steps.
 */
using GarbeZo.Common;
using Grassland.Enterprise.Domain;
using Grassland.MRP.Common;
using Microsoft.Practices.Unity;

namespace Grassland.Host
{
    /// <summary>
    /// Serves ISystemExtendedService: each call goes to the service the container gives for its
    /// contract, as the documents' module registers it (the MRP's under its whole services, 027's
    /// IXxxService); a refusal of that service is thrown as it is.
    /// </summary>
    public class SystemExtendedService : ISystemExtendedService
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// A contract the container cannot build fails here with Unity's ResolutionFailedException,
        /// before the service method runs.
        /// </summary>
        public MaterialIssueNote MaterialIssueNoteProcessed(int materialIssueNoteId) => this.Container.Resolve<IMaterialIssueNoteService>().MaterialIssueNoteProcessed(materialIssueNoteId);

        public MaterialReturnNote MaterialReturnNoteProcessed(int materialReturnNoteId) => this.Container.Resolve<IMaterialReturnNoteService>().MaterialReturnNoteProcessed(materialReturnNoteId);

        public IndirectMaterialIssueNote IndirectMaterialIssueNoteProcessed(int indirectMaterialIssueNoteId) => this.Container.Resolve<IIndirectMaterialIssueNoteService>().IndirectMaterialIssueNoteProcessed(indirectMaterialIssueNoteId);

        public WorkSheet WorkSheetApproved(int workSheetId) => this.Container.Resolve<IWorkSheetService>().WorkSheetApproved(workSheetId);

        /// <summary>
        /// PrepareGoodsReceivedNote takes a purchase order id, unlike Received, which takes the
        /// note's own id; both go to IExtraGoodReceivedNoteService.
        /// </summary>
        public GoodsReceivedNote PrepareGoodsReceivedNote(int purchaseOrderId) => this.Container.Resolve<IExtraGoodReceivedNoteService>().PrepareGoodsReceivedNote(purchaseOrderId);

        public GoodsReceivedNote Received(int goodsReceivedNoteId) => this.Container.Resolve<IExtraGoodReceivedNoteService>().Received(goodsReceivedNoteId);

        public PurchaseOrder PurchaseOrderStockReceived(int purchaseOrderId) => this.Container.Resolve<IExtraPurchaseOrderService>().PurchaseOrderStockReceived(purchaseOrderId);

        public StockIssue StockIssueProcessed(int stockIssueId) => this.Container.Resolve<IExtraStockIssueService>().StockIssueProcessed(stockIssueId);

        public StockReceive StockReceiveProcessed(int stockReceiveId) => this.Container.Resolve<IExtraStockReceiveService>().StockReceiveProcessed(stockReceiveId);

        /// <summary>
        /// The argument p is forwarded as it stands to the same service that StockTransferIn uses.
        /// </summary>
        public StockTransfer StockTransferOut(int p) => this.Container.Resolve<IExtraStockTransferService>().StockTransferOut(p);

        public StockTransfer StockTransferIn(int stockTransferId) => this.Container.Resolve<IExtraStockTransferService>().StockTransferIn(stockTransferId);
    }
}
