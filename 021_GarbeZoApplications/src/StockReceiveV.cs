/*
 * Stock receive screens: a detail view model that loads a receive with its store and its lines'
 * products, and an action view model behind the contextual ribbon tab whose commands print,
 * process or cancel the receive. Process and Cancel both require an Open receive. Process goes
 * through IExtraStockReceiveService, takes back the receive it returns as Model and publishes it
 * so listeners refresh, while Cancel only changes the status and saves.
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
    /// Read-only stock receive, loaded with its lines.
    /// </summary>
    public class StockReceiveV : UserControl
    {
        public StockReceiveV(StockReceiveVM vm)
        {
            DataContext = vm;
        }
    }

    public class StockReceiveVM : GrasslandDetailVM<StockReceive>
    {
        public StockReceiveVM()
        {
            // The include paths load each line's product and the store together with the receive,
            // so the detail view shows them without loading more.
            includes = new string[] { "StockReceiveLines.Product", "Store" };
        }
    }

    [RibbonContextual("Stock Receive", "SeaGreen")]
    public class StockReceiveActionV : ActionV
    {
    }

    [AutoCommands]
    public class StockReceiveActionVM : ActionVM<StockReceive>
    {
        [Dependency]
        public IExtraStockReceiveService ExtraStockReceives { get; set; }

        [AutoCommand, GrasslandActionTab("Print", GroupName = "View", Icon = "Print", Color = "DarkGray")]
        private void Print()
        {
            DocumentViewData dvdata = new DocumentViewData();
            dvdata.Data.Id = Model.Id;
            dvdata.DocumentName = Model.Document.DocumentId;
            NavigationService.RequestDocument(typeof(StockReceive), dvdata);
        }

        /// <summary>
        /// Books every stockable line into the store and marks the receive processed.
        /// </summary>
        [AutoCommand, GrasslandActionTab("Process", GroupName = "Operation", Icon = "Check", Color = "DarkKhaki")]
        private void Process()
        {
            // The service returns the receive as it left it; assigning it back keeps Model current
            // before it is published on the RefreshEvent, and canProcess then judges the new
            // status.
            Model = ExtraStockReceives.StockReceiveProcessed(Model.Id);
            EventService.GetEvent<Grassland.Infrastructure.Event.RefreshEvent<StockReceive>>().Publish(Model);
        }
        private bool canProcess()
        {
            return Model.Status == StockReceiveStatus.Open;
        }

        [AutoCommand, GrasslandActionTab("Cancel", GroupName = "Operation", Icon = "Times", Color = "#ea5238")]
        private void Cancel()
        {
            // Only the status changes here; SaveOperation then stores the receive as it stands.
            Model.Status = StockReceiveStatus.Canceled;
            this.SaveOperation();
        }
        private bool canCancel()
        {
            return Model.Status == StockReceiveStatus.Open;
        }
    }
}
