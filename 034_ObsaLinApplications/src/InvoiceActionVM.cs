/*
 * Supplies the action bar for one invoice: print, apply payment, delivery, sales protection,
 * credit note, status change, view, edit, copy, cancel, process and generate. The constructor
 * reads configuration switches and authorization rules once into boolean properties. The
 * can-prefixed methods combine those flags with the current Model's status and its delivery and
 * credit notes to decide whether an action is enabled, while the Show properties decide
 * visibility. Most actions either build a UriQuery carrying the invoice id and navigate to another
 * view, or set Model.Status and call SaveOperation; print actions fill a DocumentViewData and
 * request a document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Foundation;
using Grassland.Declarative;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.Enterprise.Common;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Grassland.Domain;
using ObsaLin.Common;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Model, NavigationService, InteractionService, ActionGroups, ItemIdentifier and SaveOperation
    /// are used here without being declared in this class; they come from the
    /// ActionVM&lt;Invoice&gt; base chain.
    /// </summary>
    [AutoCommands]
    public class InvoiceActionVM : ActionVM<Invoice>
    {
        /// <summary>
        /// Every flag is read once, at construction, so later configuration or permission changes
        /// only show up in a new instance or if the properties are set again.
        /// </summary>
        public InvoiceActionVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            // With template selection off, the Split flag is cleared on every action in every
            // group, so the PrintTemplates and PrintDeliveryNoteTemplates choices are not offered
            // as split options.
            if (!configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Template.TemplateSelection))
            {
                // ToList copies the filtered actions before they are changed, and it also supplies
                // List.ForEach, which a plain Where result lacks.
                ActionGroups.ForEach(x => x.Actions.Where(y => y.Split).ToList().ForEach(y => y.Split = false));
            }

            EnableMultipleDelivery = configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Delivering.EnableMultipleDelivery);
            EnableDelivery = configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Delivering.Enable);
            EnableCreditNote = configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CreditNote.Enable);
            EnableCreateCreditNote = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.CreditNote.Create));
            EnableNonSalesReturnCreditNote = configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CreditNote.EnableNonReturnCreditNote);
            // This reads the same CreditNote.Create rule as EnableCreateCreditNote, so a user
            // granted one of these flags is also granted the other.
            EnableCreateNonSalesReturnCreditNote = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.CreditNote.Create));
            EnableApplyPayment = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Receipt.Create));
            EnableReceipt = configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Receipt.Enable);
            EnableCancel = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Invoice.Process.Cancel));
            EnableChangeStatus = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Invoice.Process.ChangeStatus));
            EnableEdit = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Invoice.Update));
            EnableClose = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Invoice.Process.Close));
            RestrictEditForSameDayOnly = configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Invoicing.RestrictEditForSameDayOnly);
            AllowEditEveryInvoice = secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Invoice.Process.AllowEditEveryInvoice));
            AllowEditAfterDelivery = configurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Delivering.AllowEditAfterDelivery);
            // includes names the DeliveryNotes and CreditNotes collections, which canEdit and
            // canCancel read from Model.
            includes = new string[] { "DeliveryNotes", "CreditNotes" };
        }

        /// <summary>
        /// Property-injected; SplitPrintDeliveryNote uses it to resolve the DocumentControl service
        /// when the command runs.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }
        #region Print

        List<DocumentTemplate> printTemplates;

        /// <summary>
        /// SplitOptions names the PrintTemplates property by string. Print itself sends no
        /// template, and the document name is the invoice's own DocumentId.
        /// </summary>
        [GrasslandActionTab("Print", SplitOptions = "PrintTemplates", GroupName = "View"
            , Icon = "Print", Color = "DarkGray")]
        [AutoCommand]
        void Print()
        {
            if (Model != null)
            {
                DocumentViewData documentViewData = new DocumentViewData();
                documentViewData.Data.Id = Model.Id;
                documentViewData.DocumentName = Model.Document.DocumentId;

                NavigationService.RequestDocument(typeof(Invoice), documentViewData);
            }
        }

        public List<DocumentTemplate> PrintTemplates
        {
            // Loaded on first access and cached for the life of the view model, so templates added
            // afterwards do not appear until a new instance is created.
            get { return printTemplates ?? (printTemplates = DocumentTemplates.GetCollection("it.DocumentType = 'Invoice'").ToList()); }
        }

        [AutoCommand]
        void SplitPrint(DocumentTemplate documentTemplate)
        {
            // The template is fetched again by Id, so the request carries the item returned by
            // GetItem rather than the instance passed in by the caller.
            documentTemplate = DocumentTemplates.GetItem(documentTemplate.Id.ToString());


            if (Model != null)
            {
                DocumentViewData documentViewData = new DocumentViewData();
                documentViewData.Data.Id = Model.Id;
                documentViewData.DocumentName = Model.Document.DocumentId;

                // The only difference from Print is that the chosen template is attached.
                documentViewData.Data.Template = documentTemplate;

                NavigationService.RequestDocument(typeof(Invoice), documentViewData);
            }
        }
        #endregion

        #region Print Delivery Note

        List<DocumentTemplate> printDeliveryNoteTemplates;
        public List<DocumentTemplate> PrintDeliveryNoteTemplates
        {
            get { return printDeliveryNoteTemplates ?? (printDeliveryNoteTemplates = DocumentTemplates.GetCollection("it.DocumentType = 'DeliveryNote'").ToList()); }
        }

        [AutoCommand]
        void SplitPrintDeliveryNote(DocumentTemplate documentTemplate)
        {
            // The template is fetched again by Id, as in SplitPrint.
            documentTemplate = DocumentTemplates.GetItem(documentTemplate.Id.ToString());

            if (Model != null)
            {
                IServiceBase<DocumentControl> documentControlService = Container.Resolve<IServiceBase<DocumentControl>>();
                // SingleOrDefault throws if more than one DeliveryNote control record exists. If
                // none exists, the result is null and nothing is printed.
                var deliveryNoteDocument = documentControlService.GetCollection().Where(x => x.DocumentTypeName == "DeliveryNote").SingleOrDefault();
                if (deliveryNoteDocument == null)
                {
                    return;
                }

                DocumentViewData documentViewData = new DocumentViewData();
                documentViewData.Data.Id = Model.Id;
                documentViewData.Data.SingleDelivery = "SingleDelivery";
                documentViewData.Data.Template = documentTemplate;
                // The control record's format receives the invoice serial as {0} and the current
                // time as {1}. For example, a format "DN{0:00000}" with Serial 42 yields
                // "DN00042".
                documentViewData.DocumentName = string.Format(deliveryNoteDocument.DocumentIdFormat, Model.Document.Serial, DateTime.Now);
                // A revision suffix is appended only for revisions above zero. For example, with
                // RevisionFormat "-R{0}" and Revision 2, "DN00042" becomes "DN00042-R2".
                if (Model.Document.Revision > 0)
                {
                    documentViewData.DocumentName +=
                        string.Format(deliveryNoteDocument.RevisionFormat, Model.Document.Revision, DateTime.Now);
                }

                NavigationService.RequestDocument(typeof(DeliveryNote), documentViewData);
            }
        }
        #endregion

        #region Editing Tasks

        [GrasslandActionTab("ApplyPayment", GroupName = "Operation"
            , Icon = "Money", Color = "MediumSeaGreen")]
        [AutoCommand]
        void ApplyPayment()
        {
            // The "new" entry and the invoiceid entry tell PaymentEditV to open a new payment for
            // this invoice.
            UriQuery query = new UriQuery();
            query.Add("new", "new");
            query.Add("invoiceid", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(PaymentEditV), query);
        }

        /// <summary>
        /// True only when delivery is enabled and multiple delivery is off. For example,
        /// Enable=true with EnableMultipleDelivery=false gives true; any other combination gives
        /// false.
        /// </summary>
        public bool SingleDelivery { get { return !EnableMultipleDelivery && EnableDelivery; } }

        public bool EnableMultipleDelivery { get; set; }

        public bool EnableDelivery { get; set; }

        public bool EnableCreditNote { get; set; }

        public bool EnableCreateCreditNote { get; set; }

        public bool EnableNonSalesReturnCreditNote { get; set; }

        public bool EnableCreateNonSalesReturnCreditNote { get; set; }

        public bool EnableApplyPayment { get; set; }

        public bool EnableReceipt { get; set; }

        /// <summary>
        /// Visibility follows the Receipt.Enable configuration, while whether the action is enabled
        /// follows the Receipt.Create permission in canApplyPayment.
        /// </summary>
        public bool ShowApplyPayment { get { return EnableReceipt; } } 

        /// <summary>
        /// Requires the Receipt.Create permission, and rejects canceled or closed invoices; any
        /// other status passes.
        /// </summary>
        private bool canApplyPayment()
        {
            if (!EnableApplyPayment)
            {
                return false;
            }
            if (Model.Status == InvoiceStatus.Canceled
                || Model.Status == InvoiceStatus.Closed)
            {
                return false;
            }

            return true;
        }

        [GrasslandActionTab("Close", GroupName = "Operation"
            , Icon = "Flag", Color = "#CD5C5C")]
        [AutoCommand]
        void Close()
        {
            // The status is changed in memory first and SaveOperation then persists it; canClose
            // only allows this from Open or Processed.
            Model.Status = InvoiceStatus.Closed;
            SaveOperation();
        }

        public bool EnableClose { get; set; }

        private bool canClose()
        {
            if (!EnableClose)
            {
                return false;
            }

            return Model.Status == InvoiceStatus.Open || Model.Status == InvoiceStatus.Processed;
        }

        [GrasslandActionTab("Delivery", GroupName = "Operation"
            , Icon = "Truck", Color = "DarkKhaki")]
        [AutoCommand]
        void Delivery()
        {
            // Opens DeliveryNoteEditV in "new" mode for this invoice.
            UriQuery query = new UriQuery();
            query.Add("invoiceid", Model.Id.ToString());
            query.Add("new", "new");
            NavigationService.RequestNavigateAction(typeof(DeliveryNoteEditV), query);
        }

        public bool EnableChangeStatus { get; set; }

        /// <summary>
        /// Shown only in multiple-delivery mode. ShowPrintDeliveryNote is its exact complement, so
        /// exactly one of the two is visible.
        /// </summary>
        public bool ShowDelivery { get { return EnableMultipleDelivery; } }

        /// <summary>
        /// No permission flag is checked here; only canceled, closed and recurring invoices are
        /// rejected.
        /// </summary>
        private bool canDelivery()
        {
            if (Model.Status == InvoiceStatus.Canceled
                || Model.Status == InvoiceStatus.Closed
                || Model.Status == InvoiceStatus.Recurring)
            {
                return false;
            }

            return true;
        }

        [AutoCommand]
        [GrasslandActionTab("salesProtection", GroupName = "Operation"
            , Icon = "File", Color = "#FFCC00")]
        void salesProtection()
        {
            // The extra salesProtection entry, together with "new" and invoiceid, is passed to
            // SalesProtectionEditV.
            UriQuery query = new UriQuery();
            query.Add("new", "new");
            query.Add("salesProtection", "salesProtection");
            query.Add("invoiceid", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(SalesProtectionEditV), query);
        }

        public bool ShowSalesProtection { get { return EnableNonSalesReturnCreditNote; } }

        /// <summary>
        /// Depends only on the CreditNote.Create permission, not on the invoice status.
        /// </summary>
        public bool canSalesProtection()
        {
            return EnableCreateNonSalesReturnCreditNote;
        }

        [GrasslandActionTab("CreditNote", GroupName = "Operation"
            , Icon = "File", Color = "#FFCC00")]
        [AutoCommand]
        void CreditNote()
        {
            UriQuery query = new UriQuery();
            query.Add("new", "new");
            query.Add("invoiceid", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(CreditNoteNewV), query);
        }

        /// <summary>
        /// Visibility follows the CreditNote.Enable configuration.
        /// </summary>
        bool ShowCreditNote
        {
            get { return EnableCreditNote; }
        }

        /// <summary>
        /// Only canceled invoices are blocked, so a closed invoice can still receive a credit note
        /// when the user has permission.
        /// </summary>
        public bool canCreditNote()
        {
            if (!EnableCreateCreditNote)
            {
                return false;
            }

            if (Model.Status == InvoiceStatus.Canceled)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region More

        [AutoCommand]
        [GrasslandActionTab("changeStatus", GroupName = "Operation"
            , Icon = "FlagCheckered")]
        void changeStatus()
        {
            UriQuery query = new UriQuery();
            // The assembly-qualified name of Model's runtime type is passed along with the id, so
            // DocumentStatusChangeV receives both which entity type to change and which record.
            query.Add("type", Model.GetType().AssemblyQualifiedName);
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(DocumentStatusChangeV), query);
        }


        /// <summary>
        /// Depends only on the ChangeStatus permission; the current status is not checked.
        /// </summary>
        public bool canChangeStatus()
        {
            if (!EnableChangeStatus)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Edit
        [AutoCommand]
        [GrasslandActionTab("View", GroupName = "Edit"
            , Icon = "FileTextOutline", Color = "CornFlowerBlue")]
        void View()
        {
            // View opens InvoiceV, while Edit and Copy both open InvoiceNewV; Copy adds the "copy"
            // entry to tell the two apart.
            UriQuery query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(InvoiceV), query);
        }

        [AutoCommand]
        [GrasslandActionTab("Edit", GroupName = "Edit"
            , Icon = "Edit", Color = "#fa981c")]
        void Edit()
        {
            UriQuery query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(InvoiceNewV), query);
        }

        public bool EnableEdit { get; set; }

        public bool RestrictEditForSameDayOnly { get; set; }

        public bool AllowEditEveryInvoice { get; set; }

        public bool AllowEditAfterDelivery { get; set; }

        /// <summary>
        /// Checks run in this order: edit permission, existing deliveries, same-day restriction,
        /// and finally the status, which must be Open.
        /// </summary>
        private bool canEdit()
        {
            if (!EnableEdit)
            {
                return false;
            }
            if (!AllowEditAfterDelivery)
            {
                // Canceled delivery notes do not count, so an invoice whose only delivery note was
                // canceled can still be edited.
                var dns = Model.DeliveryNotes.Where(x => x.Status != DeliveryNoteStatus.Canceled).Count();
                if (dns > 0)
                {
                    return false;
                }
            }

            // A user with AllowEditEveryInvoice bypasses the same-day rule entirely.
            if (RestrictEditForSameDayOnly && !AllowEditEveryInvoice)
            {
                DateTime today = DateTime.Today;
                // Only dates are compared. For example, an invoice created yesterday gives a
                // negative result and is blocked; one created today gives 0 and passes.
                var days = DateTime.Compare(Model.Audit.CreatedDate.Date, today.Date);
                if (days < 0)
                {
                    return false;
                }
            }

            if (Model.Status != InvoiceStatus.Open)
            {
                return false;
            }

            return true;
        }

        [GrasslandActionTab("Copy", GroupName = "Edit"
            , Icon = "Copy", Color = "CornFlowerBlue")]
        [AutoCommand]
        void Copy()
        {
            UriQuery query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            query.Add("copy", "copy");
            NavigationService.RequestNavigateAction(typeof(InvoiceNewV), query);
        }

        #endregion

        #region Edit
        /// <summary>
        /// Set as a side effect of canCancel and only updated when canCancel gets past the
        /// EnableCancel check, so it holds the result of the last such evaluation.
        /// </summary>
        public bool HasValidCreditNote { get; set; }

        public bool EnableCancel { get; set; }
        bool canCancel()
        {
            if (!EnableCancel)
            {
                return false;
            }

            // Any credit note that is not canceled blocks cancellation.
            HasValidCreditNote = Model.CreditNotes.Any(x => x.Status != CreditNoteStatus.Canceled);
            if (HasValidCreditNote)
            {
                return false;
            }

            // Open, Processed and Recurring invoices can be canceled; closed ones cannot.
            return Model.Status == InvoiceStatus.Open 
                || Model.Status == InvoiceStatus.Processed
                || Model.Status == InvoiceStatus.Recurring;
        }

        [AutoCommand]
        [GrasslandActionTab("Cancel", GroupName = "Edit"
            , Icon = "Times", Color = "#ea5238")]
        void Cancel()
        {
            // The status changes and is saved only inside the callback, and only if the user
            // confirmed; declining leaves the invoice untouched.
            InteractionService.Raise(new Confirmation
            {
                Title = "Cancel Confirmation",
                Content = string.Format("Are you sure you want to cancel {0}?", ItemIdentifier(Model))
            }, cf =>
            {
                if ((cf as Confirmation).Confirmed)
                {
                    Model.Status = InvoiceStatus.Canceled;
                    SaveOperation();
                }
            });
        }

        DelegateCommand processCommand;
        /// <summary>
        /// Created on first access and then reused. This command is built by hand with CanProcess
        /// as its guard rather than being marked AutoCommand.
        /// </summary>
        public ICommand ProcessCommand
        {
            get
            {
                return processCommand ?? (processCommand = new DelegateCommand(Process
                    , CanProcess));
            }
        }

        /// <summary>
        /// No permission flag is checked; CanProcess only requires the Open status.
        /// </summary>
        void Process()
        {
            Model.Status = InvoiceStatus.Processed;
            SaveOperation();
        }

        /// <summary>
        /// Only Open invoices can be moved to Processed.
        /// </summary>
        bool CanProcess()
        {
            return Model.Status == InvoiceStatus.Open;
        }

        [AutoCommand]
        [GrasslandActionTab("PrintDeliveryNote", SplitOptions = "PrintDeliveryNoteTemplates", GroupName = "View"
            , Icon = "Print", Color = "DarkGray")]
        void PrintDeliveryNote()
        {
            // Unlike SplitPrintDeliveryNote, no template is attached and no DocumentControl format
            // is used; the document name is the invoice's DocumentId.
            if (Model != null)
            {
                DocumentViewData documentViewData = new DocumentViewData();
                documentViewData.Data.Id = Model.Id;
                documentViewData.Data.SingleDelivery = "SingleDelivery";
                documentViewData.DocumentName = Model.Document.DocumentId;


                NavigationService.RequestDocument(typeof(DeliveryNote), documentViewData);
            }
        }

        public bool ShowPrintDeliveryNote
        {
            get
            {
                return !EnableMultipleDelivery;
            }
        }

        /// <summary>
        /// This runs after the base handler, so IsRecurring reads whatever Model the base leaves;
        /// if Model is null, IsRecurring keeps its previous value.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            if (navigationContext != null)
            {
                if (Model != null)
                {
                    IsRecurring = Model.Status == InvoiceStatus.Recurring;
                }
            }
        }

        bool isRecurring;

        public bool IsRecurring
        {
            get { return isRecurring; }
            // Both notifications are raised because IsNotRecurring is derived from the same field
            // and has no setter of its own.
            set
            {
                isRecurring = value;

                RaisePropertyChanged(() => IsRecurring);
                RaisePropertyChanged(() => IsNotRecurring);
            }
        }

        public bool IsNotRecurring { get { return !isRecurring; } }

        DelegateCommand generateCommand;
        public ICommand GenerateCommand
        {
            get
            {
                // Created on first access and reused; CanGenerate always allows it, so Generate is
                // never disabled by this view model.
                return generateCommand ?? (generateCommand = new DelegateCommand(Generate
                    , CanGenerate));
            }
        }

        /// <summary>
        /// Opens InvoiceGenerationV for this invoice's id.
        /// </summary>
        void Generate()
        {
            UriQuery query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(InvoiceGenerationV), query);
        }

        bool CanGenerate()
        {
            return true;
        }
        #endregion
    }
}
