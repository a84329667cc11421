using System.ServiceModel;
using GarbeZo.Common;
using Grassland.MRP.Common;

namespace Grassland.GrSystem.Common
{
    /// <summary>
    /// The client channel of the system's extended services ("ExtendedEndPoint"): the extra
    /// workflow operations of the MRP (this part's proxies call them directly) and of the ERP
    /// (038's proxies cast the channel to them).
    /// </summary>
    [ServiceContract]
    public interface ISystemExtendedServiceChannel : IClientChannel,
        IExtraMaterialIssueNoteService, IExtraMaterialReturnNoteService, IExtraIndirectMaterialIssueNoteService, IExtraWorkSheetService,
        IExtraGoodReceivedNoteService, IExtraPurchaseOrderService, IExtraStockIssueService, IExtraStockReceiveService, IExtraStockTransferService
    {
    }
}
