/*
 * Lets the user pick, upload, preview and export the template that a document type uses when it is
 * printed, and stores that choice on the document type's control record. Navigation passes a
 * document type name; refreshTemplate loads the matching control into Model, reloads Templates for
 * that type and restores the stored selection. Selecting a reporting template builds sample data
 * from hard-coded fake documents and renders it in the view. Saving copies the selected template's
 * Id onto Model. Browse, preview and export all work on the shared Templates list and
 * SelectedTemplate, so Model must be loaded before any of those commands run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using Grassland.Foundation;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using System.ComponentModel;
using Grassland.Services;
using Grassland.Seeds;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Edit view model whose Model is the DocumentControl of one document type; the inherited
    /// Service reads those controls, while DocumentTemplates reads and writes the template files.
    /// </summary>
    public class DocumentTemplateSelectorVM : GrasslandEditVM<DocumentControl>
    {
        #region Services

        /// <summary>
        /// Unity fills the [Dependency] properties after the constructor returns, so none of them
        /// can be used inside the constructor.
        /// </summary>
        [Dependency]
        public GrasslandDocumentService DocumentServices { get; set; }

        [Dependency]
        public GrasslandDocumentControlService DocumentControls { get; set; }

        /// <summary>
        /// Assigned from outside rather than injected; the SelectedTemplate setter calls into it,
        /// so it must be set before a reporting template is selected.
        /// </summary>
        public DocumentTemplateSelectorV View { get; set; }

        [Dependency]
        public Grassland.Foundation.IServiceBase<Grassland.Domain.DocumentTemplate> DocumentTemplates { get; set; }

        #endregion

        /// <summary>
        /// Only the injected event aggregator is used here, because the property-injected services
        /// are still unset at this point.
        /// </summary>
        public DocumentTemplateSelectorVM(Microsoft.Practices.Prism.Events.IEventAggregator eventService)
		{
            // Keeps the template list current when a template is deleted elsewhere, such as from
            // the template management screen.
            eventService.GetEvent<ItemDeletedEvent<DocumentTemplate>>().Subscribe(documentTemplateDeleted);
		}

        private void documentTemplateDeleted(DocumentTemplate item)
        {
            // Reloads only when the deleted template belongs to the document type being edited;
            // deletions for other types are ignored.
            if(item.DocumentType == Model.DocumentTypeName)
                refreshTemplate(item.DocumentType);
        }

        /// <summary>
        /// Expects the document type name under the "document" key; if it is missing or empty,
        /// Model keeps its previous value.
        /// </summary>
        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            if (navigationContext != null)
            {
                var doc = navigationContext.Parameters["document"];
                if(!string.IsNullOrEmpty(doc))
                    refreshTemplate(doc);
            }
            // The base call comes after the refresh, so Model is already loaded when the base
            // class handles navigation.
            base.OnNavigatedTo(navigationContext);
        }

        /// <summary>
        /// Loads the control for a document type, refills Templates and restores the stored choice,
        /// in that order, since the lookup by TemplateId needs the new list.
        /// </summary>
        private void refreshTemplate(string documentType)
        {
            // Single throws unless exactly one document control has this type name, so a missing
            // or duplicated control stops the refresh here.
            Model = Service.GetCollection().Single(x => x.DocumentTypeName == documentType);
            GetTemplates();
            // A TemplateId of 0 means no template has been stored yet, so the first template of
            // the type is offered instead; with an empty list that is null.
            if(Model.TemplateId != 0)
            {
                // If the stored Id is not in the list, SelectedTemplate becomes null rather than
                // falling back to the first template.
                SelectedTemplate = Templates.SingleOrDefault(x => x.Id == Model.TemplateId);
            }
            else
                SelectedTemplate = Templates.FirstOrDefault();
        }

        protected override bool preSave(out bool isNew)
        {
            // When a template is selected, its Id is copied onto the document control; otherwise
            // the stored TemplateId is kept.
            if (SelectedTemplate != null)
                Model.TemplateId = SelectedTemplate.Id;
            // The base save decides whether the record is new and reports it through isNew.
            return base.preSave(out isNew);
        }

        private List<Grassland.Domain.DocumentTemplate> templates;
        /// <summary>
        /// Templates of Model's document type; replaced as a whole on each reload so bindings get
        /// one change notification.
        /// </summary>
        public List<Grassland.Domain.DocumentTemplate> Templates
        {
            get
            {
                return templates;
            }

            set
            {
                templates = value;
                RaisePropertyChanged(() => Templates);
            }
        }

        /// <summary>
        /// Builds the filter text by hand, doubling single quotes so the type name stays one quoted
        /// literal: a type named O'Brien becomes it.DocumentType = 'O''Brien'. A null type name is
        /// matched as an empty string.
        /// </summary>
        private void GetTemplates()
        {
            Templates = DocumentTemplates.GetCollection(string.Format("it.DocumentType = '{0}'", (Model.DocumentTypeName ?? string.Empty).Replace("'", "''"))).ToList();
        }

        /// <summary>
        /// Builds an unsaved invoice filled with placeholder text so a template can be shown
        /// without real data.
        /// </summary>
        private Grassland.Enterprise.Domain.Invoice prepareSampleInvoice()
        {
            var invoice = new Grassland.Enterprise.Domain.Invoice();
            invoice.CustomerName = "[Company Name]";
            invoice.CustomerContactPerson = "[Contact Person]";
            invoice.CustomerEmail = "[Customer Email]";
            invoice.CustomerFax = "[Customer Fax]";
            invoice.CustomerPhone = "[Customer Phone]";
            invoice.OrderNo = "[Order Number]";
            // The "\n" breaks give the template a four-line address to lay out.
            invoice.BillTo = "Billing Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            invoice.ShipTo = "Shipping Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            invoice.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";
            var dControl = DocumentControls.GetDocumentControl("Invoice");
            // Predicts the id the next invoice would get from the "Invoice" control: argument 0 is
            // the next serial, argument 1 the current time. With a format of INV{0:00000} and
            // Serial 41 this gives INV00042. The serial itself is not advanced.
            invoice.Document.DocumentId = string.Format(dControl.DocumentIdFormat, dControl.Serial + 1, DateTime.Now);

            var invLine = new Grassland.Enterprise.Domain.InvoiceLine();
            invLine.No = 1;
            invLine.Item = "PRODUCT 012";
            invLine.Description = "Test Product for Invoice Template";
            invLine.Unit = "PCS";
            invLine.Quantity = 12;
            invLine.UnitValue = 34.56M;
            invoice.InvoiceLines.Add(invLine);

            invLine = new Grassland.Enterprise.Domain.InvoiceLine();
            invLine.Description = "Description only";
            invoice.InvoiceLines.Add(invLine);

            invLine = new Grassland.Enterprise.Domain.InvoiceLine();
            invLine.Description = "Delivery";
            invLine.Quantity = 1;
            invLine.UnitValue = 78.9M;
            invoice.InvoiceLines.Add(invLine);

            return invoice;
        }

        /// <summary>
        /// Builds a placeholder delivery note. Its first line's figures add up (25 ordered, 15
        /// already delivered, 5 now, balance 25 - 15 - 5 = 5), and its second line has nothing
        /// delivered yet, so its balance is the full 18.
        /// </summary>
        private Grassland.Enterprise.Domain.DeliveryNote prepareSampleDeliveryNote()
        {
            var deliveryNote = new Grassland.Enterprise.Domain.DeliveryNote();
            deliveryNote.CustomerName = "[Company Name]";
            deliveryNote.CustomerContact = "[Contact Person]";
            deliveryNote.CustomerEmail = "[Customer Email]";
            deliveryNote.CustomerFax = "[Customer Fax]";
            deliveryNote.CustomerPhone = "[Customer Phone]";
            deliveryNote.OrderNo = "[Order Number]";
            deliveryNote.BillTo = "Billing Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            deliveryNote.ShipTo = "Shipping Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            deliveryNote.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";
            var dControl = DocumentControls.GetDocumentControl("DeliveryNote");
            deliveryNote.Document.DocumentId = string.Format(dControl.DocumentIdFormat, dControl.Serial + 1, DateTime.Now);

            var invLine = new DeliveryNoteLine();
            invLine.No = 1;
            invLine.Item = "PRODUCT 012";
            invLine.Description = "Product Description 012";
            invLine.Unit = "PCS";
            invLine.QuantityOrdered = 25;
            invLine.QuantityDelivered = 15;
            invLine.Quantity = 5;
            invLine.Balance = 5;
            deliveryNote.DeliveryNoteLines.Add(invLine);

            invLine = new DeliveryNoteLine();
            invLine.No = 1;
            invLine.Item = "PRODUCT 02";
            invLine.Description = "Product Description 02";
            invLine.Unit = "PCS";
            invLine.QuantityOrdered = 18;
            invLine.Balance = 18;
            deliveryNote.DeliveryNoteLines.Add(invLine);

            return deliveryNote;
        }

        /// <summary>
        /// Same layout as the sample invoice but with quotation lines and the "Quotation" control;
        /// it sets no ShipTo.
        /// </summary>
        private Grassland.Enterprise.Domain.Quotation prepareSampleQuotation()
        {
            var invoice = new Grassland.Enterprise.Domain.Quotation();
            invoice.CustomerName = "[Company Name]";
            invoice.CustomerContactPerson = "[Contact Person]";
            invoice.CustomerEmail = "[Customer Email]";
            invoice.CustomerFax = "[Customer Fax]";
            invoice.CustomerPhone = "[Customer Phone]";
            invoice.OrderNo = "[Order Number]";
            invoice.BillTo = "Billing Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            invoice.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";
            var dControl = DocumentControls.GetDocumentControl("Quotation");
            invoice.Document.DocumentId = string.Format(dControl.DocumentIdFormat, dControl.Serial + 1, DateTime.Now);

            var invLine = new Grassland.Enterprise.Domain.QuotationLine();
            invLine.No = 1;
            invLine.Item = "PRODUCT 012";
            invLine.Description = "Test Product for Quotation Template";
            invLine.Unit = "PCS";
            invLine.Quantity = 12;
            invLine.UnitValue = 34.56M;
            invoice.QuotationLines.Add(invLine);

            invLine = new Grassland.Enterprise.Domain.QuotationLine();
            invLine.Description = "Description only";
            invoice.QuotationLines.Add(invLine);

            invLine = new Grassland.Enterprise.Domain.QuotationLine();
            invLine.Description = "Delivery";
            invLine.Quantity = 1;
            invLine.UnitValue = 78.9M;
            invoice.QuotationLines.Add(invLine);

            return invoice;
        }

        /// <summary>
        /// Builds a placeholder credit note that refers to a freshly built sample invoice, so the
        /// invoice-reference field has a value.
        /// </summary>
        private Grassland.Enterprise.Domain.CreditNote prepareSampleCreditNote()
        {
            var creditNote = new Grassland.Enterprise.Domain.CreditNote();
            creditNote.CustomerName = "[Company Name]";
            creditNote.CustomerContactPerson = "[Contact Person]";
            creditNote.CustomerEmail = "[Customer Email]";
            creditNote.CustomerFax = "[Customer Fax]";
            creditNote.CustomerPhone = "[Customer Phone]";
            creditNote.BillTo = "Billing Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            creditNote.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";
            // Building the sample invoice also reads the "Invoice" document control.
            var invoice = prepareSampleInvoice();
            creditNote.InvoiceDocumentId = invoice.DocumentId;
            
            // Unlike the other samples, the control is looked up by Model's type name instead of a
            // literal; prepareSampleData only calls this method when that name is "CreditNote".
            var dControl = DocumentControls.GetDocumentControl(Model.DocumentTypeName);
            creditNote.Document.DocumentId = string.Format(dControl.DocumentIdFormat, dControl.Serial + 1, DateTime.Now);

            var invLine = new Grassland.Enterprise.Domain.CreditNoteLine();
            invLine.No = 1;
            invLine.Item = "PRODUCT 012";
            invLine.Description = "Test Product for Credit Note Template";
            invLine.Quantity = 12;
            invLine.Unit = "PCS";
            invLine.UnitValue = 34.56M;
            creditNote.CreditNoteLines.Add(invLine);

            invLine = new Grassland.Enterprise.Domain.CreditNoteLine();
            invLine.Description = "Description only";
            creditNote.CreditNoteLines.Add(invLine);

            invLine = new Grassland.Enterprise.Domain.CreditNoteLine();
            invLine.Description = "Transport";
            invLine.Quantity = 1;
            // A negative unit value shows how a template renders a deducted amount.
            invLine.UnitValue = -8.90M;
            creditNote.CreditNoteLines.Add(invLine);

            return creditNote;
        }

        /// <summary>
        /// Builds a placeholder receipt; no DocumentId is set and no document control is read.
        /// </summary>
        private Grassland.Enterprise.Domain.Receipt prepareSampleReceipt()
        {
            var receipt = new Grassland.Enterprise.Domain.Receipt();
            receipt.CustomerName = "[Company Name]";
            receipt.CustomerContactPerson = "[Contact Person]";
            receipt.CustomerEmail = "[Customer Email]";
            receipt.CustomerFax = "[Customer Fax]";
            receipt.CustomerContact = "[Customer Phone]";
            receipt.Address = "Billing Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            receipt.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";
            
            var rLine = new ReceiptLine();
            rLine.No = 1;
            rLine.Description = "Payment for INV 00001";
            // Due minus payment gives the balance: 103 - 100 = 3.
            rLine.Due = 103;
            rLine.PaymentValue = 100;
            rLine.Balance = 3;
            receipt.ReceiptLines.Add(rLine);

            rLine = new ReceiptLine();
            rLine.Description = "Description only";
            receipt.ReceiptLines.Add(rLine);

            return receipt;
        }

		
        [Dependency]
        public IServiceBase<CompanyProfile> Profiles { get; set; }
        /// <summary>
        /// Chooses the sample builder and generator from Model's type name; any other type name
        /// returns null. Each generator gets the selectedTemplate field, so that field must be
        /// assigned before this runs.
        /// </summary>
        private DocumentGenerationData prepareSampleData()
        {
            switch (Model.DocumentTypeName)
            {
                case "Invoice":
                    var invoice = prepareSampleInvoice();
                    return Container.Resolve<InvoiceDocumentGenerator>().PrepareDataForTemplate(invoice, selectedTemplate);
                case "Quotation":
                    var quotation = prepareSampleQuotation();
                    return Container.Resolve<QuotationDocumentGenerator>().PrepareDataForTemplate(quotation, selectedTemplate);
                case "CreditNote":
                    var creditNote = prepareSampleCreditNote();
                    return Container.Resolve<CreditNoteDocumentGenerator>().PrepareDataForTemplate(creditNote, selectedTemplate);
                case "Receipt":
                    var receipt = prepareSampleReceipt();
                    return Container.Resolve<ReceiptDocumentGenerator>().PrepareDataForTemplate(receipt, selectedTemplate);
                case "DeliveryNote":
                    var deliveryNote = prepareSampleDeliveryNote();
                    return Container.Resolve<DeliveryNoteDocumentGenerator>().PrepareDataForTemplate(deliveryNote, selectedTemplate);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Backing field that the generators read directly during prepareSampleData.
        /// </summary>
        private DocumentTemplate selectedTemplate;

        [DisplayName("Template")]
        public DocumentTemplate SelectedTemplate
        {
            get
            {
                return selectedTemplate;
            }
            // The field is assigned before the report setup, because prepareSampleData reads the
            // field and would otherwise render the old template.
            set
            {
                selectedTemplate = value;
                // Only reporting templates get an inline preview; other template types, and null,
                // only raise the change notification.
                if(SelectedTemplate != null && SelectedTemplate.Type == Grassland.Foundation.TemplateType.MSReporting)
                {
                    View.SetUpLocalReport(SelectedTemplate.FileStream, prepareSampleData());
                }
                
                RaisePropertyChanged(() => SelectedTemplate);
            }
        }

        /// <summary>
        /// Created on first access and cached, so every binding gets the same command instance.
        /// </summary>
        private DelegateCommand browseCommand;

        public ICommand BrowseCommand
        {
            get
            {
                if (browseCommand == null)
                    browseCommand = new DelegateCommand(Browse, CanBrowse);
                return browseCommand;
            }
        }

        [Dependency]
        public Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.ExceptionManager Manager { get; set; }

        /// <summary>
        /// Uploads a template file for Model's document type; a file whose name matches an existing
        /// template replaces that template after the user confirms.
        /// </summary>
        private void Browse()
        {
            OpenFileDialog astrFilePath = new OpenFileDialog();
            astrFilePath.Filter = "Template files (*.rdlc;*.docx)|*.rdlc;*.docx";
            astrFilePath.RestoreDirectory = true;

            bool? result = astrFilePath.ShowDialog();
            // ShowDialog returns null or false when the dialog is cancelled, and then nothing
            // changes.
            if (result.HasValue && result.Value)
            {
                bool saveTemplate = true;   // flag to determine if the template should be saved - it is assumed that the file should be saved unless otherwise

                var newTemplate = Path.GetFileName(astrFilePath.FileName);  // filename extracted from full file path

                // Query if a template exists for the selected filename.
                var existingTemplate = Templates.SingleOrDefault(x => x.Filename == newTemplate);
                if (existingTemplate != null)
                {
                    // a template with the same filename exists, show a confirmation message to overwrite the existing template
                    saveTemplate = false;
                    InteractionService.Raise(new Confirmation() { Title = "Template Exists", Content = "Do you wish to overwrite existing template?" }, confirmation =>
                    {
                        if (((Confirmation)confirmation).Confirmed)
                            saveTemplate = true;
                    });
                }

                if (!saveTemplate)
                    return; // the flag is not set (probably because the user did not confirm to overwrite an existing template), do not save the template file

                // the template should be saved. determine if the template is new, or the selected template is to be overwritten
                if(existingTemplate == null)
                {
                    // a new template, instantiate a new instance
                    existingTemplate = new DocumentTemplate();
                }

                // set the attributes of the template being saved (regardless if NEW or OVERWRITE)
                existingTemplate.Filename = newTemplate;
                existingTemplate.DocumentType = Model.DocumentTypeName;
                // The whole file is read into memory and kept in the template's FileStream bytes.
                existingTemplate.FileStream = File.ReadAllBytes(astrFilePath.FileName);

                // save the template to persist to db
                this.DocumentTemplates.Submit(existingTemplate);

                // refresh the templates and select the saved template
                GetTemplates();
                // Reloading picks up the stored record, and the new copy is found again by
                // filename; for a reporting template this also renders the preview.
                SelectedTemplate = Templates.SingleOrDefault(x => x.Filename == existingTemplate.Filename);

                // Clears any message left by a failed preview.
                Error = string.Empty;
            }
        }

        /// <summary>
        /// Upload is never disabled.
        /// </summary>
        private bool CanBrowse()
        {
            return true;
        }

        /// <summary>
        /// Falls back to a generic title while no document control is loaded.
        /// </summary>
        public override string ViewName
        {
            get
            {
                if (Model != null)
                    return string.Format("Template for {0}", Model.Name);
                return "Template Selection";
            }
        }

        #region Manage Templates

        private DelegateCommand manageTemplateCommand;

        public ICommand ManageTemplateCommand
        {
            get
            {
                if (manageTemplateCommand == null)
                    manageTemplateCommand = new DelegateCommand(manageTemplate);
                return manageTemplateCommand;
            }
        }

        /// <summary>
        /// Opens the template management view for the same type. That view receives the type under
        /// the "documentType" key, while this view reads "document".
        /// </summary>
        private void manageTemplate()
        {
            var param = new UriQuery();
            param.Add("documentType", Model.DocumentTypeName);
            NavigationService.RequestNavigateData(typeof(DocumentTemplatesV), DisplayMode.View, param);
        }

        #endregion

        #region Preview Template

        private DelegateCommand previewCommand;
        public ICommand PreviewCommand
        {
            get
            {
                if (previewCommand == null)
                    previewCommand = new DelegateCommand(preview);
                return previewCommand;
            }
        }

        /// <summary>
        /// Message shown after a failed preview; null until then, and set to empty after an upload.
        /// </summary>
        private string error = null;
        public string Error
        {
            get { return error; }
            set
            {
                error = value;
                RaisePropertyChanged(() => Error);
            }
        }

        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Opens a viewer over the sample data for the selected template, with a title such as
        /// "Preview Invoice".
        /// </summary>
        private void preview()
        {
            // prepare report previewer window
            try
            {
                // prepareSampleData returns null for document types without a sample, and the next
                // lines then dereference genData.
                var genData = prepareSampleData();
                var report = Container.Resolve<TemplatedDocumentViewer>();
                // The generator's (key, value) pairs become a dictionary; a repeated key makes
                // ToDictionary throw.
                report.Run(genData.TemplateStream, genData.Data.ToDictionary(x => x.Item1, y => y.Item2), "Preview " + Model.DocumentTypeName);
            }
            catch (GrasslandApplicationException ge)
            {
                // handle Grassland exception
                Error = ge.Message;
            }
        }

        #endregion

        #region Export Template

        private DelegateCommand exportTemplateCommand;

        public ICommand ExportTemplateCommand
        {
            get
            {
                if (exportTemplateCommand == null)
                    exportTemplateCommand = new DelegateCommand(exportTemplate);
                return exportTemplateCommand;
            }
        }

        /// <summary>
        /// Writes the selected template's stored bytes to a file the user picks, suggesting the
        /// template's own filename.
        /// </summary>
        private void exportTemplate()
        {
            // Nothing happens without a selection or without stored file data.
            if (SelectedTemplate == null || SelectedTemplate.FileStream == null)
                return; // do not proceed if there is no template or there is no template file data.

            SaveFileDialog astrFilePath = new SaveFileDialog();
            astrFilePath.Filter = "Template files (*.rdlc;*.docx)|*.rdlc;*.docx";
            astrFilePath.RestoreDirectory = true;
            astrFilePath.FileName = SelectedTemplate.Filename;

            // Microsoft.Win32.SaveFileDialog asks before replacing an existing file by default,
            // and WriteAllBytes overwrites whatever is at the chosen path.
            var result = astrFilePath.ShowDialog();
            if (result.HasValue && result.Value)
                // save the template file stream into file
                File.WriteAllBytes(astrFilePath.FileName, SelectedTemplate.FileStream);
        }

        #endregion
    }
}
