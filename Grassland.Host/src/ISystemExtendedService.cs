using GarbeZo.Common;
using Grassland.MRP.Common;
using System.ServiceModel;

namespace Grassland.Host
{
    /// <summary>
    /// The system's extended services: the workflow operations of the MRP's and the ERP's documents
    /// that the generic center does not carry. A client calls them on ISystemExtendedServiceChannel (039).
    /// </summary>
    [ServiceContract]
    public interface ISystemExtendedService :
        IExtraMaterialIssueNoteService, IExtraMaterialReturnNoteService, IExtraIndirectMaterialIssueNoteService, IExtraWorkSheetService,
        IExtraGoodReceivedNoteService, IExtraPurchaseOrderService, IExtraStockIssueService, IExtraStockReceiveService, IExtraStockTransferService
    {
    }
}
