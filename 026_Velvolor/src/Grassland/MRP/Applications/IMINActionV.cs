/*
 * Ribbon actions for an indirect material issue note. IMINActionV is the contextual ribbon view
 * tied to IndirectMaterialIssueNote, and IMINActionVM supplies its commands, each acting on the
 * currently selected Model. Print and view pass the note's id to NavigationService, one as a
 * document request and one as navigation to the detail view IMINV. Process submits a
 * MaterialProcessDTO through the injected service and then publishes a refresh event for the note,
 * while cancel changes the status and saves it.
 */
using System;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using System.Windows.Controls;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Declarative;
using Microsoft.Practices.Prism.Events;
using Grassland.MRP.Applications.IMIN;
using Grassland.Enterprise.Domain.DTO.Material;

namespace Grassland.MRP.Applications
{
    [RibbonContextual(Domain = typeof(IndirectMaterialIssueNote))]
    public class IMINActionV : ActionV
    {
        public IMINActionV()
        {
        }
    }


    [AutoCommands]
    public class IMINActionVM : ActionVM<IndirectMaterialIssueNote>
    {
        /// <summary>
        /// Set by Unity property injection after construction, so it is still null inside the
        /// constructor.
        /// </summary>
        [Dependency]
        public IServiceBase<MaterialProcessDTO> MaterialProcessDTOs { get; set; }

        [AutoCommand]
        [GrasslandActionTab("print", GroupName = "View", Icon = "Print", Color="DarkGray", SplitOptions = "PrintTemplates")]
        private void print()
        {
            // The print request needs a loaded Model with a Document, because its type name, id
            // and document id are all copied into the request.
            var view_data = new DocumentViewData();
            view_data.DocumentType = typeof(IndirectMaterialIssueNote).Name;
            view_data.Data.Id = Model.Id;
            view_data.DocumentName = Model.Document.DocumentId;
            NavigationService.RequestDocument(typeof(IndirectMaterialIssueNote), view_data);
        }

        [AutoCommand]
        [GrasslandActionTab("view", GroupName = "View", Icon = "FileTextOutline", Color="CornFlowerBlue")]
        private void view()
        {
            if (Model != null)
            {
                Microsoft.Practices.Prism.UriQuery query = new Microsoft.Practices.Prism.UriQuery();
                query.Add("id", Model.Id.ToString());
                // The detail view gets the note only as an "id" query string, so it must load the
                // note itself.
                NavigationService.RequestNavigateAction(typeof(IMINV), query);
            }
        }
        private bool canView()
        { return true; }
        [AutoCommand]
        [GrasslandActionTab("process", GroupName = "Operation", Icon = "Flag")]
        private void process()
        {
             
            // The processing request carries only the note id and the process type, not the note's
            // lines.
            MaterialProcessDTOs.Submit(new MaterialProcessDTO()
            {
                Type = MaterialProcessType.InDirectMaterialIssueNote,
                InDirectMaterialIssueNoteId = Model.Id,
            });
            // The refresh event is raised only after Submit returns, and it passes the same Model
            // instance to subscribers.
            EventService.GetEvent<RefreshEvent<IndirectMaterialIssueNote>>().Publish(Model);
        }
        /// <summary>
        /// This needs Process permission and a model. Processed and Cancelled notes are excluded.
        /// </summary>
        private bool canProcess()
        {
            if (!SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.IndirectMaterialIssueNote.Process))) return false;
            if (Model == null) return false;
            return Model.Status != IndirectMaterialIssueNoteStatus.Processed && Model.Status != IndirectMaterialIssueNoteStatus.Canceled;
        }

        [AutoCommand]
        [GrasslandActionTab("cancel", GroupName = "Operation", Icon = "Close", Color = "#ea5238")]
        private void cancel()
        {
            // Only the status changes here; SaveOperation then persists the note through the base
            // action view model.
            Model.Status = IndirectMaterialIssueNoteStatus.Cancelled;
            SaveOperation();
        }
        /// <summary>
        /// This checks permission and that a model is present, not status.
        /// </summary>
        private bool canCancel()
        {
            if (!SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.IndirectMaterialIssueNote.Cancel))) return false;
            return Model != null;
        }
    }
}
