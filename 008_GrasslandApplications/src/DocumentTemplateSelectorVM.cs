/*
 * Edits the `DocumentControl` record that links a document type to one stored template. It lets
 * the user upload, export and preview templates, and open the template list. Navigation supplies
 * the document type and an optional target type name. `refreshTemplate` then loads or creates the
 * control, reloads the templates for that type and selects one. Selecting a template fetches its
 * bytes and, for reporting templates, renders sample data into `View`, so `View` must already be
 * set. Deletions published by the template list reload the choices when the deleted template's
 * type matches this control.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Grassland.Declarative;
using Grassland.Infrastructure;
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Grassland.Services;

namespace Grassland.Applications
{
    [AutoCommands]
    public class DocumentTemplateSelectorVM : GrasslandEditVM<DocumentControl>
    {

        public DocumentTemplateSelectorVM(IEventAggregator eventService)
        {
            eventService.GetEvent<Infrastructure.Event.ItemDeletedEvent<DocumentTemplate>>().Subscribe(documentTemplateDeleted);
        }

        private void documentTemplateDeleted(DocumentTemplate item)
        {
            // Only deletions for this control's own document type cause a reload.
            if (item.DocumentType == this.Model.DocumentTypeName)
            {
                refreshTemplate(item.DocumentType);
            }
        }
        #region REGION Properties
        [Dependency]
        public GrasslandDocumentService DocumentServices { get; set; }
        [Dependency]
        public GrasslandDocumentControlService DocumentControls { get; set; }
        public DocumentTemplateSelectorV View { get; set; }

        [Dependency]
        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }
        #endregion

        string documentType;
        Type targetType;

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (navigationContext != null)
            {
                documentType = navigationContext.Parameters["document"];
                string tType = navigationContext.Parameters["type"];
                if (!String.IsNullOrEmpty(tType))
                {
                    // `Type.GetType` gives null for a name it cannot resolve; sample data is then
                    // requested without a target type.
                    targetType = Type.GetType(tType);
                }
                if (!String.IsNullOrEmpty(documentType))
                {
                    refreshTemplate(documentType);
                }
            }
        }

        void refreshTemplate(string documentType)
        {

            // `SingleOrDefault` throws if two controls share the type name. When none exists, an
            // unsaved control named after the type is made instead.
            Model = this.Service.GetCollection().SingleOrDefault(x => x.DocumentTypeName == documentType);
            if (Model == null)
            {
                Model = new DocumentControl
                {
                    Name = documentType,
                    DocumentTypeName = documentType,
                };
            }

            GetTemplates();

            // A `TemplateId` of 0 means no template is chosen yet, so the first template is used.
            // With no templates the selection is null, and the setter ignores null values, so the
            // previous choice stays.
            if (Model.TemplateId == 0)
            {
                SelectedTemplate = Templates.FirstOrDefault();
            }
            else
            {
                SelectedTemplate = Templates.SingleOrDefault(x => x.Id == Model.TemplateId);
            }
        }

        protected override bool preSave(out bool isNew)
        {
            if (SelectedTemplate != null)
                Model.TemplateId = SelectedTemplate.Id;
            // The serial is read again from the store before saving; a control that was never
            // saved keeps its own serial.
            var stored = Service.GetItemById(Model.Id);
            if (stored != null)
            {
                Model.Serial = stored.Serial;
            }
            return base.preSave(out isNew);
        }

        #region REGION Templates  Property: [List<DocumentTemplate> ]
        private List<DocumentTemplate> templates;
        public List<DocumentTemplate> Templates
        {
            get { return templates; }
            set
            {
                templates = value;
                this.RaisePropertyChanged(() => Templates);
            }
        }
        #endregion

        void GetTemplates()
        {
            // A null type name queries with an empty string, and quotes are doubled in the same
            // way as in the list view's filter.
            Templates = DocumentTemplates.GetCollection(String.Format("it.DocumentType = '{0}'", (this.Model.DocumentTypeName ?? string.Empty).Replace("'", "''"))).ToList();
        }

        Grassland.Foundation.DocumentGenerationData prepareSampleData()
        {
            IDocumentViewManager manager = Container.Resolve<IDocumentViewManager>();
            // The document type here is the one from navigation, not `Model.DocumentTypeName`.
            DocumentViewData data = new DocumentViewData { DocumentType = documentType };
            data.Data.Template = selectedTemplate;
            if (targetType != null)
            {
                data.TargetType = targetType;
            }
            Grassland.Foundation.DocumentGenerationData result = manager.GetDocumentData(data);
            if (result == null)
            {
                // `preview` catches this exception and shows its message through `Error`.
                throw new ApplicationException("Document Generation Data is null");
            }
            return result;
        }

        #region REGION SelectedTemplate  Property: [DocumentTemplate ]
        private DocumentTemplate selectedTemplate;
        [System.ComponentModel.DataAnnotations.Display(Name = "Template")]
        public DocumentTemplate SelectedTemplate
        {
            get { return selectedTemplate; }
            set
            {
                // Null is ignored without raising a change, so lookups that find nothing keep the
                // old selection.
                if (value == null) { return; }
                selectedTemplate = value;
                // The file bytes are fetched again by id and written onto the selected instance,
                // which is also the entry in `Templates`.
                selectedTemplate.FileStream = DocumentTemplates.GetItemById(value.Id).FileStream;
                if (SelectedTemplate != null && SelectedTemplate.Type == TemplateType.MSReporting)
                {
                    // Only `MSReporting` templates are rendered in the embedded viewer, and this
                    // happens on every selection.
                    View.SetUpLocalReport(SelectedTemplate.FileStream, prepareSampleData());
                }
                this.RaisePropertyChanged(() => SelectedTemplate);
            }
        }
        #endregion

        [Dependency]
        public ExceptionManager Manager { get; set; }

        [AutoCommand]
        private void Browse()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Template files (*.rdl;*.rdlc;*.docx)|*.rdl;*.rdlc;*.docx";
            dlg.RestoreDirectory = true;

            if (dlg.ShowDialog() == true)
            {
                // A template is matched by file name alone, so uploading `a.docx` again replaces
                // the stored `a.docx` for this type.
                var templ = this.Templates.SingleOrDefault(x => x.Filename == Path.GetFileName(dlg.FileName));
                if (templ != null)
                {
                    // Overwriting happens only if the user confirms in the callback; declining
                    // leaves the stored template unchanged.
                    this.InteractionService.Raise(new Confirmation
                    {
                        Title = "Template Exists",
                        Content = "Do you wish to overwrite existing template?"
                    },
                    (confirmation) =>
                    {
                        if ((confirmation as Confirmation).Confirmed)
                        {
                            saveTemplate(templ, dlg.FileName);
                        }
                    });
                }
                else
                {
                    // `templ` is null on this path, so `saveTemplate` creates a new template.
                    saveTemplate(templ, dlg.FileName);
                }
            }
        }

        /// <summary>
        /// Fills in the name, type, bytes and timestamp, submits the template, then reloads the
        /// list. Reselecting the template by file name runs the setter, which refreshes the preview
        /// for reporting templates. `Error` is cleared afterwards.
        /// </summary>
        private void saveTemplate(DocumentTemplate documentTemplate, string fileName)
        {
            if (documentTemplate == null)
            {
                documentTemplate = new DocumentTemplate();
            }
            documentTemplate.Filename = Path.GetFileName(fileName);
            documentTemplate.DocumentType = this.Model.DocumentTypeName;
            documentTemplate.FileStream = File.ReadAllBytes(fileName);
            documentTemplate.UpdatedDate = DateTime.Now;
            this.DocumentTemplates.Submit(documentTemplate);
            GetTemplates();
            SelectedTemplate = Templates.SingleOrDefault(x => x.Filename == documentTemplate.Filename);
            Error = string.Empty;
        }

        public override string ViewName
        {
            get
            {
                if (Model != null)
                {
                    // For example, a model named Invoice gives the title "Template for Invoice".
                    return String.Format("Template for {0}", Model.Name);
                }
                return "Template Selection";
            }
        }

        [AutoCommand]
        private void manageTemplate()
        {
            UriQuery q = new UriQuery();
            // The key `documentType` is the parameter `DocumentTemplateListVM.OnNavigatedTo` reads
            // to filter its list.
            q.Add("documentType", Model.DocumentTypeName);
            NavigationService.RequestNavigateData(typeof(DocumentTemplateListV),
                    DisplayMode.View,
                    q); ;
        }

        #region REGION error  Property: [String ]
        private string error;
        public String Error
        {
            get { return error; }
            set
            {
                error = value;
                this.RaisePropertyChanged(() => Error);
            }
        }
        #endregion


        [AutoCommand]
        private void preview()
        {
            try
            {
                var data = prepareSampleData();
                TemplatedDocumentViewer dv = Container.Resolve<TemplatedDocumentViewer>();
                // The data sets become a dictionary keyed by their names, and the generation
                // data's own template stream is used for the preview.
                dv.Run(data.TemplateStream, data.Data.ToDictionary(x => x.Item1, y => y.Item2), "Preview " + this.Model.DocumentTypeName);
            }
            catch (GrasslandApplicationException e)
            {
                this.Error = e.Message;
            }
            catch (ApplicationException e)
            {
                this.Error = e.Message;
            }
        }

        [AutoCommand]
        private void exportTemplate()
        {
            // Without a selection or its bytes there is nothing to write, so no dialog opens.
            if (this.SelectedTemplate == null || this.SelectedTemplate.FileStream == null)
            {
                return;
            }

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Template files (*.rdl;*.docx)|*.rdl;*.docx";
            dlg.RestoreDirectory = true;
            // Every occurrence of "rdlc" is replaced, so `Invoice.rdlc` is offered as
            // `Invoice.rdl`.
            dlg.FileName = this.SelectedTemplate.Filename.Replace("rdlc", "rdl");
            if (dlg.ShowDialog() == true)
            {
                File.WriteAllBytes(dlg.FileName, this.SelectedTemplate.FileStream);
            }


        }
    }
}
