/*
 * Backs the action tab for one bill of materials. Each command reads the current Model and does
 * one of four things: asks the navigation service for a printable document, opens the detail view
 * by id, opens the edit view by id, or marks the bill discontinued and saves it. Print templates
 * come from the injected template service and are fetched once, then cached.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    [AutoCommands]
    public class BOMActionVM : ActionVM<BillOfMaterial>
    {
        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }

        /// <summary>
        /// Only the template service is kept. It serves both the template list and the
        /// single-template lookup in SplitPrint.
        /// </summary>
        public BOMActionVM(IConfigurationManager configurationManager, IServiceBase<DocumentTemplate> templates, IGrasslandSecurityGuard secGuard)
        {
            DocumentTemplates = templates;
        }

        [AutoCommand]
        [GrasslandActionTabAttribute("print", GroupName = "View", Icon = "Print", Color = "DarkGray", SplitOptions = "PrintTemplates")]
        void print()
        {
            // Plain print sends only the model id and document id, so no template is attached,
            // unlike SplitPrint.
            DocumentViewData data = new DocumentViewData();
            data.Data.Id = Model.Id;
            data.DocumentName = Model.Document.DocumentId;
            NavigationService.RequestDocument(typeof(BillOfMaterial), data);
        }

        private List<DocumentTemplate> printTemplates;

        public List<DocumentTemplate> PrintTemplates
        {
            get
            {
                // Fetches the BillOfMaterial-type templates on first read and keeps that list for
                // the life of this object. Templates added later stay hidden until a new instance
                // is made. The SplitOptions value on print matches this property's name.
                return printTemplates ?? (printTemplates = DocumentTemplates.GetCollection("it.DocumentType = 'BillOfMaterial'").ToList());
            }
        }

        [AutoCommand]
        void SplitPrint(DocumentTemplate documentTemplate)
        {
            // Reloads the template by id and replaces the passed object with the result. This
            // lookup runs even when Model is null.
            documentTemplate = DocumentTemplates.GetItem(documentTemplate.Id.ToString());

            if (Model != null)
            {
                DocumentViewData data = new DocumentViewData();
                data.Data.Id = Model.Id;
                data.DocumentName = Model.Document.DocumentId;
                data.Data.Template = documentTemplate;

                NavigationService.RequestDocument(typeof(BillOfMaterial), data);
            }
        }

        [AutoCommand]
        [GrasslandActionTab("view", GroupName = "View", Icon = "FileTextOutline", Color = "CornFlowerBlue")]
        void view()
        {
            if (Model != null)
            {
                UriQuery query = new UriQuery();
                // For a Model.Id of 42, the query passed to BOMV carries id=42.
                query.Add("id", Model.Id.ToString());
                NavigationService.RequestNavigateAction(typeof(BOMV), query);
            }
        }

        bool canView()
        {
            return true;
        }

        [AutoCommand]
        [GrasslandActionTab("edit", GroupName = "Operation", Icon = "Edit", Color = "#fa981c")]
        void edit()
        {
            if (Model != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", Model.Id.ToString());
                NavigationService.RequestNavigateAction(typeof(BOMEditV), query);
            }
        }

        bool canEdit()
        {
            return true;
        }

        [AutoCommand]
        [GrasslandActionTab("discontinue", GroupName = "Operation", Icon = "Flag", Color = "#6A5ACD")]
        void discontinue()
        {
            // Status is set before SaveOperation so that the save carries the Discontinued value.
            this.Model.Status = BillOfMaterialStatus.Discontinued;
            this.SaveOperation();
        }

        bool canDiscontinue()
        {
            // Needs both the guard's discontinue rule and a status other than Discontinued, so
            // this returns false for an already discontinued bill even for an authorized user.
            return this.SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.BillOfMaterial.Discontinue)) && this.Model.Status != BillOfMaterialStatus.Discontinued;
        }
    }
}
