/*
 * Provides the commands for a single material issue note: printing it, opening its detail view,
 * submitting it for processing and cancelling it. Print and view act on the current Model, while
 * process and cancel are each paired with a guard that checks an MRP authorization rule first and
 * then the note's status. Processing submits a request through the injected MaterialProcessDTOs
 * service and then publishes a refresh event carrying the same note.
 */
using System;
using ObsaLin.Common;
using Grassland.Declarative;
using Microsoft.Practices.Prism;
using Grassland.Enterprise.Domain;
using Microsoft;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.MRP.Common;
using Grassland.Foundation;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Enterprise.Domain.DTO.Material;

namespace Grassland.MRP.Applications
{
    [AutoCommands]
    public class MINActionVM:ActionVM<MaterialIssueNote>
    {
        [Dependency]
        public IServiceBase<MaterialProcessDTO> MaterialProcessDTOs { get; set; }

        public MINActionVM()
            : base()
        { }

        [AutoCommand]
        [GrasslandActionTab("print", GroupName = "View", Icon = "Print", Color = "DarkGray", SplitOptions = "PrintTemplates")]
        void print()
        {
            // Builds the print request from the loaded note's id and document number; there is no
            // null check, so a note must already be loaded.
            DocumentViewData e = new DocumentViewData();
            e.DocumentType = "MaterialIssueNote";
            e.Data.Id = this.Model.Id;
            e.DocumentName = Model.Document.DocumentId;
            NavigationService.RequestDocument(typeof(MaterialIssueNote), e);

        }

        [AutoCommand]
        [GrasslandActionTab("view", GroupName = "View", Icon = "FileTextOutline", Color = "CornFlowerBlue")]
        void view()
        {
            if (Model != null)
            {
                // Passes the note id as the "id" query value to the MINV view.
                UriQuery query = new UriQuery();
                query.Add("id", Model.Id.ToString());
                NavigationService.RequestNavigateAction(typeof(MINV), query);
            }
        }

        bool canView()
        {
            return true;
        }

        [AutoCommand]
        [GrasslandActionTab("process", GroupName = "Operation", Icon = "Flag")]
        void process()
        {
            // The refresh event is published only after Submit returns, so listeners reload the
            // note once the request has been sent.
            MaterialProcessDTOs.Submit(new MaterialProcessDTO
            {
                Type = MaterialProcessType.MaterialIssueNote,
                MaterialIssueNoteId = Model.Id
            });
            EventService.GetEvent<RefreshEvent<MaterialIssueNote>>().Publish(Model);
        }

        bool canProcess()
        {
            // Permission is checked before Model, so a user without the Process right gets false
            // even when no note is loaded.
            if (!SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.MaterialIssueNote.Process)))
            {
                return false;
            }
            if (Model == null) return false;
            // The Processed and Cancelled statuses block this. Every other status
            // passes.
            return Model.Status != MaterialIssueNoteStatus.Processed
                && Model.Status != MaterialIssueNoteStatus.Canceled;
        }

        [AutoCommand]
        [GrasslandActionTab("cancel", GroupName = "Operation", Icon = "Close", Color = "#ea5238")]
        void cancel()
        {
            // Cancelling changes the status on the loaded note and then persists it through
            // SaveOperation.
            Model.Status = MaterialIssueNoteStatus.Canceled;
            SaveOperation();
        }

        bool canCancel()
        {
            if (!SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.MaterialIssueNote.Cancel)))
            {
                return false;
            }
            if (Model == null) return false;
            // Unlike canProcess, only an already Canceled note is refused here, so a Processed
            // note can still be cancelled.
            return Model.Status != MaterialIssueNoteStatus.Canceled;
        }
    }
}
