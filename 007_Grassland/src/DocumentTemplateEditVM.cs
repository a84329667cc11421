/*
 * Edits a document template and previews it. The template bytes, together with sample data built
 * for the template's target type, are passed to the view's local report. Browse loads a .rdl,
 * .rdlc or .docx file into the model, first asking before it overwrites a template that has the
 * same file name. The target type name is read from the model's dynamic properties when the model
 * loads and is written back before saving.
 */
namespace Grassland
{
    using Grassland.Applications;
    using Grassland.Domain;
    using Grassland.Foundation;
    using Grassland.Infrastructure;
    using Grassland.Services;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Practices.Unity;
    using Microsoft.Reporting.WinForms;
    using Microsoft.Win32;
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;
	using Grassland.Declarative;

	[AutoCommands]
    public class DocumentTemplateEditVM : GrasslandEditVM<DocumentTemplate>
    {
        [Dependency]
        public GrasslandDocumentService DocumentServices { get; set; }

        [Dependency]
        public GrasslandDocumentControlService DocumentControls { get; set; }

        /// <summary>
        /// View is not injected; it must be assigned before Refresh or a model load, because
        /// setTemplate calls into it.
        /// </summary>
        public DocumentTemplateEditV View { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }

        public DocumentTemplateEditVM() { }

		[AutoCommand]
		private void Refresh()
		{
 			// Only ApplicationException is caught, such as the null-data error from
 			// prepareSampleData; any other exception propagates.
 			try { setTemplate(); } catch (ApplicationException ex) { MessageBox.Show(ex.Message); }
		}

		[AutoCommand]
		private void Browse()
		{
		    var fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Template files (*.rdl;*.rdlc;*.docx)|*.rdl;*.rdlc;*.docx";
            fileDialog.RestoreDirectory = true;
		    var result = fileDialog.ShowDialog();

            if (result.HasValue && result.Value)
            {
                var newFilename = Path.GetFileName(fileDialog.FileName);
                // Single quotes in the name are doubled so the filter literal stays well-formed.
                // For example, O'Hara.rdlc becomes it.Filename = 'O''Hara.rdlc'.
                var exists = DocumentTemplates.GetCollection($"it.Filename = '{newFilename.Replace("'", "''")}'", null).Any();

                if (exists)
                {
                    // If the user declines, Filename and FileStream both keep their old values.
                    InteractionService.Raise(new Confirmation()
                    {
                        Title = "Template Exists",
                        Content = "Do you wish to overwrite existing template?"
                    }, confirmation =>
                    {
                        var message = (Confirmation)confirmation;
                        if (message.Confirmed)
                        {
                            saveTemplate(fileDialog.FileName);
                        }
                    });
                }
                else
                {
                    saveTemplate(fileDialog.FileName);
                }
            }
		}

        private void setTemplate()
        {
            View.SetUpLocalReport(Model.FileStream, prepareSampleData());
        }

        /// <summary>
        /// Changes only the in-memory model: it stores the file's bytes and bare name and stamps
        /// UpdatedDate. Nothing is persisted here, and the preview is not refreshed.
        /// </summary>
        private void saveTemplate(string fileName)
        {
            Model.FileStream = File.ReadAllBytes(fileName);
            Model.Filename = Path.GetFileName(fileName);
            Model.UpdatedDate = DateTime.Now;
        }

        protected override void modelRetrieved(UriQuery query)
        {
            try
            {
                // A preview runs on load only when the template has a TargetType entry; otherwise
                // TypeName keeps its previous value.
                if (((IDynamic)Model.Dynamic).ContainsProperty("TargetType"))
                {
                    TypeName = ((IDynamic)Model.Dynamic).GetProperty<string>("TargetType");

                    setTemplate();
                }
            } catch (Exception ex) { MessageBox.Show(ex.ToString()); }
        }

        public string TypeName { get; set; }

        private DocumentGenerationData prepareSampleData()
        {
            var documentViewManager = Container.Resolve<IDocumentViewManager>();
            var viewData = new DocumentViewData
            {
                DocumentType = Model.DocumentType
            };
            viewData.Data.Template = Model;

            if (TypeName != null)
            {
                // Type.GetType returns null for a name it cannot resolve, so TargetType can still
                // be null here.
                viewData.TargetType = Type.GetType(TypeName);
            }

            var docGenData = documentViewManager.GetDocumentData(viewData);

            if (docGenData == null)
            {
                // Refresh and, on load, modelRetrieved catch it and show it.
                throw new ApplicationException("Document Generation Data is null");
            }

            return docGenData;
        }

        protected override bool preSave(out bool isNew)
        {
            ((IDynamic)Model.Dynamic).SetProperty("TargetType", TypeName);
            return base.preSave(out isNew);
        }
    }
}
