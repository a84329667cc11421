/*
 * Supplies the contextual ribbon tab for a selected bill of material, with View and Print in one
 * group and Edit and Discontinue in another. The view model's Model is the bill the tab acts on.
 * View and Edit navigate by its Id, and Discontinue changes its status and saves it. Both print
 * paths raise an interaction request carrying its Id and document number. Commands are created on
 * first read and cached in private fields, so every getter returns the same instance. The print
 * template list is fetched once, while the constructor builds the action groups, and is reused
 * afterwards.
 */
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using ObsaLin.Common;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [RibbonContextual(Domain = typeof(BillOfMaterial))]
    public class BOMTabV : StandardTabV<BOMTabVM>
    {
        public BOMTabV(BOMTabVM vm)
            : base(vm)
        { }
    }

    public class BOMTabVM : GrasslandMenuVM<BillOfMaterial>
    {
        #region Properties
        /// <summary>
        /// Backing fields for the lazily created commands; each stays null until its property is
        /// first read.
        /// </summary>
        DelegateCommand viewCommand;
        DelegateCommand discontinueCommand;
        DelegateCommand editCommand;
        DelegateCommand printCommand;
        /// <summary>
        /// Cache of templates whose DocumentType is BillOfMaterial; it is filled on the first read
        /// of PrintTemplates and never refreshed.
        /// </summary>
        List<DocumentTemplate> printTemplates;
        DelegateCommand<DocumentTemplate> printTemplateCommand;

        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }
        public List<TabActionGroup> ActionGroups { get; set; }
        #endregion

        public BOMTabVM(IServiceBase<DocumentTemplate> templates)
            : base(true)
        {
            // Must be assigned before the action groups are built, because reading PrintTemplates
            // below queries this service.
            this.DocumentTemplates = templates;

            // Reading the command properties here creates them. PrintTemplates.ToList<object>()
            // copies the template list into the action at this moment, so templates added later do
            // not appear in the split menu.
            ActionGroups = new List<TabActionGroup>(){ new TabActionGroup()
            {
                Header="View",
                Actions = new List<TabAction>(){
                    new TabAction(){ 
                        Name="Print", 
                        LargeImage = "/Grassland.Infrastructure;component/Images/printer.png",
                        Command = PrintCommand,
                        Split = true,
                        PrintTemplates = PrintTemplates.ToList<object>(),
                        SplitCommand = PrintTemplateCommand
                    },
                    new TabAction(){ 
                        Name="View", 
                        LargeImage = "/Grassland.Infrastructure;component/Images/32x32/column_one.png",
                        Command = ViewCommand
                    }
                }
            },
            new TabActionGroup()
            {
                Header="Operation",
                Actions = new List<TabAction>(){
                    new TabAction(){ 
                        Name="Edit", 
                        LargeImage = "/Grassland.Infrastructure;component/Images/pencil.png",
                        Command = EditCommand
                    },
                    new TabAction(){ 
                        Name="Discontinue", 
                        LargeImage = "/Grassland.Infrastructure;component/Images/document_mark_as_final.png",
                        Command = DiscontinueCommand
                    }
                 }
            }
            };
        }

        #region --Commands--

        #region --ViewCommand--
        public ICommand ViewCommand
        {
            get
            {
                return viewCommand ?? (viewCommand = new DelegateCommand(() => view(), () => canView()));
            }
        }

        void view()
        {
            // With no Model nothing happens; otherwise the bill's Id is passed to BOMV as the id
            // query value.
            if (this.Model != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", this.Model.Id.ToString());
                NavigationService.RequestNavigateAction(typeof(BOMV), query);
            }
        }
        bool canView()
        {
            return true;
        }
        #endregion

        #region --DiscontinueCommand--
        public ICommand DiscontinueCommand
        { get { return discontinueCommand ?? (discontinueCommand = new DelegateCommand(() => discontinue(), () => canDiscontinue())); } }
        void discontinue()
        {
            // The status is changed on the loaded Model first so that the following base save
            // persists the Discontinued value.
            this.Model.Status = BillOfMaterialStatus.Discontinued;
            base.SaveOperation();
        }
        bool canDiscontinue()
        {
            // Only the Discontinue rule is checked, so the command's availability follows the
            // user's right and not the bill's current status.
            return SecurityGuard.Authorized(
             RuleSet
             <MRPAuthorizationRules>
             .Rule(x => x.BillOfMaterial.Discontinue)
             );
        }
        #endregion

        #region --EditCommand--
        public ICommand EditCommand
        {
            get
            {
                return editCommand ?? (editCommand = new DelegateCommand(() => edit(), () => canEdit()));
            }
        }

        void edit()
        {
            if (this.Model != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", this.Model.Id.ToString());
                // Same id query as view, but it opens the edit view, which the side bar opens with
                // new=new instead.
                NavigationService.RequestNavigateAction(typeof(BOMEditV), query);
            }
        }
        bool canEdit()
        {
            return true;
        }
        #endregion

        #region --PrintCommand--
        public ICommand PrintCommand
        {
            get
            {
                // No can-execute delegate is given, so this command is always executable.
                return printCommand ?? (printCommand = new DelegateCommand(()=>print()));
            }
        }

        void print()
        {
            InteractionDocument interactionDocument = new InteractionDocument();
            // Uses the literal type name, where PrintTemplate uses
            // ERPDocumentType.BillOfMaterial.ToString(). No template is attached here, unlike in
            // PrintTemplate.
            interactionDocument.Parameters.DocumentType = "BillOfMaterial";
            interactionDocument.Parameters.Data.Id = this.Model.Id;
            interactionDocument.Parameters.DocumentName = this.Model.Document.DocumentId;
            interactionDocument.TemplateEnabled = true;
            this.InteractionService.Raise(interactionDocument);
        }

        public List<DocumentTemplate> PrintTemplates 
        {
            get
            {
                return printTemplates ??
                    (printTemplates = this.DocumentTemplates
                    .GetCollection("it.DocumentType = 'BillOfMaterial'").ToList());
            }
        }

        public ICommand PrintTemplateCommand
        {
            get
            {
                // The parameter is expected to be one of the PrintTemplates entries handed to the
                // split button.
                return printTemplateCommand ?? (printTemplateCommand = new DelegateCommand<DocumentTemplate>(PrintTemplate));
            }
        }

        void PrintTemplate(DocumentTemplate documentTemplate)
        {
            //  选择模板打印
            InteractionDocument interactionDocument;
            // The template is reloaded from the service by its Id, so the stored record, not the
            // cached list entry, is attached to the print request.
            documentTemplate = DocumentTemplates.GetItem(documentTemplate.Id.ToString());
            // Model is checked only after the reload, so the lookup runs even when no bill is
            // selected.
            if (this.Model != null)
            {
                interactionDocument = new InteractionDocument();
                interactionDocument.Parameters.DocumentType = ERPDocumentType.BillOfMaterial.ToString();
                interactionDocument.Parameters.Data.Id = this.Model.Id;
                interactionDocument.Parameters.DocumentName = this.Model.Document.DocumentId;
                // Unlike print, the chosen template travels with the request.
                interactionDocument.Parameters.Data.Template = documentTemplate;
                interactionDocument.TemplateEnabled = true;
                this.InteractionService.Raise(interactionDocument);
            }
        }
        #endregion
        #endregion
    }
}
