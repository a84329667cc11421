/*
 * Defines the ribbon actions for a selected material return note: print, view, process and cancel.
 * Each action reads the note held in Model. Processing submits a process request and then
 * publishes a refresh event for the note. Cancelling changes the note's status and saves it.
 * Process and cancel are each gated by their own authorization rule and by the note's status.
 */
using Grassland.Applications;
using Grassland.Infrastructure;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;
using Grassland.MRP.Common;
using Grassland.Enterprise.Domain.DTO.Material;
using Grassland.Foundation;
using Grassland.Declarative;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using System;


namespace Grassland.MRP.Applications
{
    /// <summary>
    /// The attribute ties this otherwise empty view to the MaterialReturnNote ribbon context.
    /// </summary>
    [RibbonContextual(Domain = typeof(MaterialReturnNote))]
    public class MRNActionV : ActionV
    {
        public MRNActionV()
        {

        }
    }
    [AutoCommands]
    public class MRNActionVM : ActionVM<MaterialReturnNote>
    {
        [Dependency]
        public IServiceBase<MaterialProcessDTO> MaterialProcessDTOs { get; set; }

        [GrasslandActionTab("print", GroupName = "View", Icon = "Print", Color = "DarkGray", SplitOptions = "PrintTemplates"),
        AutoCommand]
        private void print()
        {
            var document = new DocumentViewData();
            // The document type string matches the domain type passed to RequestDocument below,
            // and the printed name is taken from the note's own document id.
            document.DocumentType = "MaterialReturnNote";
            document.Data.Id = Model.Id;
            document.DocumentName = Model.Document.DocumentId;
            NavigationService.RequestDocument(typeof(MaterialReturnNote), document);
        }

        [GrasslandActionTab("view", GroupName = "View", Icon = "FileTextOutline", Color = "CornFlowerBlue"), AutoCommand]
        private void view()
        {
            // With no note selected, view does nothing instead of navigating.
            if (Model != null)
            {
                var query = new UriQuery();
                // MRNV receives the note id as the string query parameter "id".
                query.Add("id", Model.Id.ToString());
                NavigationService.RequestNavigateAction(typeof(MRNV), query);
            }

        }

        private bool canView()
        {
            return true;
        }

        [GrasslandActionTab("process", GroupName = "Operation", Icon = "Flag"), AutoCommand]
        private void process()
        {

            // The request carries only the process type and the note id, and the note object
            // itself is left unchanged here.
            MaterialProcessDTOs.Submit(new MaterialProcessDTO
            {
                Type = MaterialProcessType.MaterialReturnNote,
                MaterialReturnNoteId = Model.Id
            });

            // The event is published after Submit returns, with the note as its payload, so
            // subscribers to RefreshEvent<MaterialReturnNote> can reload the note.
            this.EventService.GetEvent<Grassland.Infrastructure.Event.RefreshEvent<MaterialReturnNote>>()
                  .Publish(Model);
        }

        private bool canProcess()
        {

            // Authorization is checked first, so a user without the Process rule sees the action
            // disabled whatever the note's status.
            if (!this.SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>
                .Rule(x => x.MaterialReturnNote.Process))) return false;
            if (Model == null) return false;

            // Processed and Canceled notes are blocked.
            return Model.Status != MaterialReturnNoteStatus.Processed && Model.Status != MaterialReturnNoteStatus.Canceled;
        }

        [GrasslandActionTab("cancel", GroupName = "Operation", Icon = "Close", Color = "#ea5238"), AutoCommand]
        private void cancel()
        {
            // Cancelling marks the note Canceled and saves it through SaveOperation. The note is not
            // deleted.
            Model.Status = MaterialReturnNoteStatus.Canceled;
            SaveOperation();
        }
        private bool canCancel()
        {

            if (!this.SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>
                .Rule(x => x.MaterialReturnNote.Cancel))) return false;
            if (Model == null) return false;

            // A note that is already Canceled cannot be cancelled again. A Processed note still can.
            return Model.Status != MaterialReturnNoteStatus.Canceled;
        }
    }
}
