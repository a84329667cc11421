/*
 * Defines the ribbon actions for a selected work order request: edit, print and change status.
 * Edit opens the request's edit view by id. Print asks the navigation service for the request's
 * document. Change status opens a general status-change view and passes it the model's type and id
 * as query parameters.
 */
using Grassland.Infrastructure;
using Grassland.Enterprise.Domain;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Commands;
using Grassland.Enterprise.Applications;
using Microsoft.Practices.Prism;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Applications;
using Grassland.Declarative;
using System.Windows;
namespace Grassland.MRP.Applications
{
    /// <summary>
    /// The attribute ties this empty view to the WorkOrderRequest ribbon context.
    /// </summary>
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
        [GrasslandActionTab("edit", GroupName = "Operation", Icon = "Edit", Color = "#fa981c"), AutoCommand]
        private void edit()
        {
            // With no request selected, edit does nothing.
            if (Model != null)
            {
                var query = new UriQuery();
                query.Add("id", Model.Id.ToString());
                NavigationService.RequestNavigateAction(typeof(WorkOrderRequestEditV), query);
            }
        }
        private bool canEdit()
        {
            // Because this returns true, edit stays enabled whatever the request's state.
            return true;
        }

        [GrasslandActionTab("print", GroupName = "View", Icon = "Print", Color = "DarkGray", SplitOptions = "PrintTemplates"),
        AutoCommand]
        private void print()
        {
            // Only the id and document name are set here, and the domain type reaches
            // RequestDocument as its first argument.
            var document = new DocumentViewData();
            document.Data.Id = Model.Id;
            document.DocumentName = Model.Document.DocumentId;
            NavigationService.RequestDocument(typeof(WorkOrderRequest), document);
        }

        [GrasslandActionTab("changeStatus", GroupName = "Edit", Icon = "FlagCheckered"),
        AutoCommand]
        private void changeStatus()
        {
            var query = new UriQuery();
            // The model's runtime type travels as its assembly-qualified name beside its id, so
            // the status-change view gets both values without a type specific to work order
            // requests.
            query.Add("type", Model.GetType().AssemblyQualifiedName);
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(DocumentStatusChangeV), query);
        }


    }
}
