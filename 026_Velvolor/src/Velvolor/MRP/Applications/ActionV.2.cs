using Velvolor.Infrastructure;
using Velvolor.Enterprise.Domain;
using Velvolor.MRP.Common;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Commands;
using Velvolor.Enterprise.Applications;
using Microsoft.Practices.Prism;
using Velvolor.Foundation;
using Velvolor.Foundation.DTO;
using Velvolor.Applications;
using Velvolor.Declarative;
using System.Windows;
namespace Velvolor.MRP.Applications
{
    [RibbonContextual(Domain = typeof(WorkOrderRequest))]
    public class WorkOrderRequestActionV : ActionV
    {
        public WorkOrderRequestActionV()
        {
        }
    }
    [AutoCommands]
    public class WorkOrderRequestActionVM : ActionVM<WorkOrderRequest>
    {
        [VelvolorActionTab("edit", GroupName = "Operation", Icon = "Edit", Color = "#fa981c"), AutoCommand]
        private void edit()
        {
            // With no selected request, nothing is opened.
            if (Model != null)
            {
                var query = new UriQuery();
                query.Add("id", Model.Id.ToString());
                NavigationService.RequestNavigateAction(typeof(WorkOrderRequestEditV), query);
            }
        }
        /// <summary>
        /// Editing is always enabled, with no permission or status check.
        /// </summary>
        private bool canEdit()
        {
            return true;
        }

        [VelvolorActionTab("print", GroupName = "View", Icon = "Print", Color = "DarkGray", SplitOptions = "PrintTemplates"),
        AutoCommand]
        private void print()
        {
            var document = new DocumentViewData();
            document.Data.Id = Model.Id;
            document.DocumentName = Model.Document.DocumentId;
            NavigationService.RequestDocument(typeof(WorkOrderRequest), document);
        }

        /// <summary>
        /// The status change is made in the shared DocumentStatusChangeV, not in this view model.
        /// </summary>
        [VelvolorActionTab("changeStatus", GroupName = "Edit", Icon = "FlagCheckered"),
        AutoCommand]
        private void changeStatus()
        {
            var query = new UriQuery();
            // The assembly-qualified runtime type of Model lets the shared view resolve the entity
            // type from a string. Because it is the runtime type, a subclass of WorkOrderRequest
            // sends its own name.
            query.Add("type", Model.GetType().AssemblyQualifiedName);
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(DocumentStatusChangeV), query);
        }


    }
}
