/*
 * Stock transfer screens: a detail view model that loads a transfer with both stores and its
 * lines' products, and an action view model for the contextual tab that prints, transfers out,
 * transfers in or cancels. The operations follow the status: TransferOut and Cancel need an Open
 * transfer, and TransferIn needs one already TransferedOut. TransferOut and TransferIn go through
 * IExtraStockTransferService, take back the transfer it returns as Model and publish it on the
 * RefreshEvent for StockTransfer.
 */
using GarbeZo.Common;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using System.Windows.Controls;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Read-only stock transfer, loaded with its lines.
    /// </summary>
    public class StockTransferV : UserControl
    {
        public StockTransferV(StockTransferVM vm)
        {
            DataContext = vm;
        }
    }

    public class StockTransferVM : GrasslandDetailVM<StockTransfer>
    {
        public StockTransferVM()
        {
            // Both stores are loaded because a transfer names a source and a destination store.
            includes = new string[] { "StockTransferLines.Product", "SourceStore", "DestinationStore" };
        }
    }

    [RibbonContextual("Stock Transfer", "CornflowerBlue")]
    public class StockTransferActionV : ActionV
    {
    }

    [AutoCommands]
    public class StockTransferActionVM : ActionVM<StockTransfer>
    {
        [Dependency]
        public IExtraStockTransferService ExtraStockTransfers { get; set; }

        [AutoCommand, GrasslandActionTab("Print", GroupName = "View", Icon = "Print", Color = "DarkGray")]
        private void Print()
        {
            DocumentViewData dvdata = new DocumentViewData();
            dvdata.Data.Id = Model.Id;
            dvdata.DocumentName = Model.Document.DocumentId;
            NavigationService.RequestDocument(typeof(StockTransfer), dvdata);
        }

        /// <summary>
        /// Takes the lines out of the source store.
        /// </summary>
        [AutoCommand, GrasslandActionTab("TransferOut", GroupName = "Operation", Icon = "SignOut", Color = "DarkKhaki")]
        private void TransferOut()
        {
            // The returned transfer replaces Model, so the status checks below judge the transfer
            // as the service left it.
            Model = ExtraStockTransfers.StockTransferOut(Model.Id);
            EventService.GetEvent<Grassland.Infrastructure.Event.RefreshEvent<StockTransfer>>().Publish(Model);
        }
        private bool canTransferOut()
        {
            return Model.Status == StockTransferStatus.Open;
        }

        /// <summary>
        /// Books the transferred lines into the destination store.
        /// </summary>
        [AutoCommand, GrasslandActionTab("TransferIn", GroupName = "Operation", Icon = "SignIn", Color = "DarkKhaki")]
        private void TransferIn()
        {
            Model = ExtraStockTransfers.StockTransferIn(Model.Id);
            EventService.GetEvent<Grassland.Infrastructure.Event.RefreshEvent<StockTransfer>>().Publish(Model);
        }
        private bool canTransferIn()
        {
            // Stock can only be booked in after it was taken out, so an Open or canceled transfer
            // fails this check.
            return Model.Status == StockTransferStatus.TransferedOut;
        }

        [AutoCommand, GrasslandActionTab("Cancel", GroupName = "Operation", Icon = "Times", Color = "#ea5238")]
        private void Cancel()
        {
            // Only the status changes and is saved; canCancel accepts nothing but an Open
            // transfer.
            Model.Status = StockTransferStatus.Canceled;
            this.SaveOperation();
        }
        private bool canCancel()
        {
            return Model.Status == StockTransferStatus.Open;
        }
    }
}
