/*
 * Supplies the ribbon commands for a single work order held in Model: printing, viewing, editing,
 * canceling and closing. Print and the two navigation commands pass the order's Id to the
 * navigation service and leave the order itself unchanged. Cancel and close set the order's status
 * and then call SaveOperation. The matching can-methods check the MRP authorization rule before
 * the status, so a user without the right gets false whatever the status.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using GarbeZo.Common;
using Grassland.Business;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism;

namespace Grassland.MRP.Applications
{
    [AutoCommands]
    public class WorkOrderActionVM :  Grassland.Applications.ActionVM<WorkOrder>
    {
        [AutoCommand]
        [GrasslandActionTab("print", GroupName = "View", Icon = "Print", Color = "DarkGray", SplitOptions = "PrintTemplates")]
        private void print()
        {
            // The print request sends the document type, the order's Id and its document number,
            // and the split option offers the print templates.
            var arg = new DocumentViewData();
            arg.DocumentType = "WorkOrder";
            arg.Data.Id = Model.Id;
            arg.DocumentName = Model.Document.DocumentId;
            this.NavigationService.RequestDocument(typeof(WorkOrder), arg);
        }

        [AutoCommand]
        [GrasslandActionTab("view", GroupName = "View", Icon = "FileTextOutline", Color = "CornFlowerBlue")]
        private void view()
        {
            // With no Model loaded the command does nothing and no navigation request is made.
            if (Model != null)
            {
                UriQuery uriQuery = new UriQuery();
                uriQuery.Add("id", Model.Id.ToString());

                this.NavigationService.RequestNavigateAction(typeof(WorkOrderV), uriQuery);
            }
        }
        /// <summary>
        /// Viewing is not restricted by rights or status and always returns true.
        /// </summary>
        private bool canView()
        {
            return true;
        }

        [AutoCommand]
        [GrasslandActionTab("edit", GroupName = "Operation", Icon = "Edit", Color = "#fa981c")]
        private void edit()
        {
            if (Model != null)
            {
                UriQuery uriQuery = new UriQuery();
                uriQuery.Add("id", Model.Id.ToString());

                this.NavigationService.RequestNavigateAction(typeof(WorkOrderEditV), uriQuery);
            }
        }
        /// <summary>
        /// Editing is not limited by status here, so closed or canceled orders still return true.
        /// </summary>
        private bool canEdit()
        {
            return true;
        }

        [AutoCommand]
        [GrasslandActionTab("cancel", GroupName = "Operation", Icon = "Close", Color = "#CD5C5C")]
        private void cancel()
        {
            // The status is set before saving, so SaveOperation persists the new Canceled value.
            Model.Status = WorkOrderStatus.Canceled;
            this.SaveOperation();
        }
        private bool canCancel()
        {
            // The rights check comes first, so unauthorized users get false even for orders that
            // are not yet canceled.
            if (!this.SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkOrder.Cancel)))
            {
                return false;
            }
            return Model.Status != WorkOrderStatus.Canceled;
        }

        [AutoCommand]
        [GrasslandActionTab("close", GroupName = "Operation", Icon = "Flag", Color = "#ea5238")]
        private void close()
        {
            Model.Status = WorkOrderStatus.Closed;
            this.SaveOperation();
        }
        /// <summary>
        /// Returns false only when the user lacks the Close right or the order is already Closed.
        /// </summary>
        private bool canClose()
        {
            if (!this.SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkOrder.Close)))
            {
                return false;
            }
            return Model.Status != WorkOrderStatus.Closed;
        }
    }
}
