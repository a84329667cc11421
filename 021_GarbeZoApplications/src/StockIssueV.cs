/*
 * Provides the views and view models for a stock issue: a read-only detail view, ribbon actions
 * that print, process or cancel it, and an edit view. Each view only sets its injected view model
 * as its DataContext. Process and Cancel are offered only while the issue is Open.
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
    /// Read-only stock issue, loaded with its lines.
    /// </summary>
    public class StockIssueV : UserControl
    {
        public StockIssueV(StockIssueVM vm)
        {
            DataContext = vm;
        }
    }

    public class StockIssueVM : GrasslandDetailVM<StockIssue>
    {
        public StockIssueVM()
        {
            // The dotted path loads each line's Product along with the line, and also the issue's
            // Store, so the detail view can show product and store data directly.
            includes = new string[] { "StockIssueLines.Product", "Store" };
        }
    }

    [RibbonContextual("Stock Issue", "IndianRed")]
    public class StockIssueActionV : ActionV
    {
    }

    [AutoCommands]
    public class StockIssueActionVM : ActionVM<StockIssue>
    {
        [Dependency]
        public IExtraStockIssueService ExtraStockIssues { get; set; }

        [AutoCommand, GrasslandActionTab("Print", GroupName = "View", Icon = "Print", Color = "DarkGray")]
        private void Print()
        {
            // The print request carries only the issue's Id and its document's DocumentId as the
            // name, and RequestDocument uses these to find what to print.
            DocumentViewData dvdata = new DocumentViewData();
            dvdata.Data.Id = Model.Id;
            dvdata.DocumentName = Model.Document.DocumentId;
            NavigationService.RequestDocument(typeof(StockIssue), dvdata);
        }

        /// <summary>
        /// Takes every stockable line out of the store and marks the issue processed.
        /// </summary>
        [AutoCommand, GrasslandActionTab("Process", GroupName = "Operation", Icon = "Check", Color = "DarkKhaki")]
        private void Process()
        {
            // The service returns the updated issue, which replaces Model so the view shows the
            // result of processing rather than the stale copy.
            Model = ExtraStockIssues.StockIssueProcessed(Model.Id);
            // Publishing the refresh event with the new Model lets other views showing stock
            // issues update after processing.
            EventService.GetEvent<Grassland.Infrastructure.Event.RefreshEvent<StockIssue>>().Publish(Model);
        }
        private bool canProcess()
        {
            // Same Open check as canCancel, so an issue can be processed or canceled, but not
            // both.
            return Model.Status == StockIssueStatus.Open;
        }

        [AutoCommand, GrasslandActionTab("Cancel", GroupName = "Operation", Icon = "Times", Color = "#ea5238")]
        private void Cancel()
        {
            // Cancel changes the status only on the local model and saves it through
            // SaveOperation, and unlike Process it publishes no refresh event here.
            Model.Status = StockIssueStatus.Canceled;
            this.SaveOperation();
        }
        private bool canCancel()
        {
            return Model.Status == StockIssueStatus.Open;
        }
    }

    public class StockIssueEditV : UserControl
    {
        public StockIssueEditV(StockIssueEditVM vm)
        {
            DataContext = vm;
        }
    }

    public class StockIssueEditVM : GrasslandEditVM<StockIssue>
    {
        public StockIssueEditVM()
        {
            // The edit view loads the lines without their Product or the Store, unlike the detail
            // view above.
            includes = new string[] { "StockIssueLines" };
        }
    }
}
