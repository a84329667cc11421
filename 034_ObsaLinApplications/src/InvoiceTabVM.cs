/*
 * Drives the invoice ribbon tab through lazily built DelegateCommands, most of which pair an
 * action with a can-execute test on Model.Status. Process, Close and Cancel set a new status, then
 * persist it with the base class's SaveOperation. Edit, Copy, View, CreditNote, Delivery,
 * ApplyPayment and Generate put the invoice id in a UriQuery and ask NavigationService to open
 * another view. The print commands raise an InteractionDocument through InteractionService.
 * OnNavigatedTo copies the model's recurring state into IsRecurring and IsNotRecurring for
 * binding.
 */
using Grassland.Applications;
using ObsaLin.Seeds;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Unity;
using System.Linq;
using System.Windows.Input;
namespace ObsaLin.Applications
{
    /// <summary>
    /// A specialized Action that is used to configure dynamic menu (RibbonTabGroup) in the InvoiceV View.
    /// </summary>
    public class InvoiceTabVM : GrasslandMenuVM<Invoice>
    {

        /// <summary>
        /// Unity injects this because of the Dependency attribute. It is used only in
        /// PrintDeliveryNote, to resolve the document-control service.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Each command field is filled on the first read of its property, so every binding gets
        /// the same instance.
        /// </summary>
        DelegateCommand processCommand;
        /// <summary>
        /// Gets the ProcessCommand Command.
        /// </summary>
        public ICommand ProcessCommand
        {
            get
            {
                return processCommand ?? (processCommand = new DelegateCommand(Process, CanProcess));
            }
        }

        /// <summary>
        /// The status is assigned before SaveOperation so that the saved invoice already carries
        /// Processed. After this, CanProcess turns false, because it accepts only Open.
        /// </summary>
        void Process()
        {
            Model.Status = InvoiceStatus.Processed;
            SaveOperation();
        }

        /// <summary>
        /// Only Open passes. For example, Processed, Recurring, Closed and Canceled all give false.
        /// </summary>
        bool CanProcess()
        {
            return Model.Status == InvoiceStatus.Open;
        }


        DelegateCommand closeCommand;
        /// <summary>
        /// Gets the CloseCommand Command.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return closeCommand ?? (closeCommand = new DelegateCommand(Close, CanClose));
            }
        }

        /// <summary>
        /// Once Closed is set, the can-execute tests for Process, Close, Cancel, Edit, Delivery and
        /// ApplyPayment all return false. Copy, View, CreditNote and Generate stay enabled, and the
        /// print commands have no test.
        /// </summary>
        void Close()
        {
            Model.Status = InvoiceStatus.Closed;
            SaveOperation();
        }

        /// <summary>
        /// Closing is allowed from Open or Processed; Recurring, Cancelled and Closed cannot be
        /// closed.
        /// </summary>
        bool CanClose()
        {
            return ((Model.Status == InvoiceStatus.Open)
                    || (Model.Status == InvoiceStatus.Processed));
        }


        DelegateCommand cancelCommand;
        /// <summary>
        /// Gets the CancelCommand Command.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new DelegateCommand(Cancel, CanCancel));
            }
        }

        /// <summary>
        /// Cancel is allowed from Open, Processed or Recurring, but not from Closed or
        /// Cancelled.
        /// </summary>
        bool CanCancel()
        {
            return ((Model.Status == InvoiceStatus.Open)
                    || (Model.Status == InvoiceStatus.Processed)
                    || (Model.Status == InvoiceStatus.Recurring));
        }

        /// <summary>
        /// Canceled blocks the same set of commands as Closed, because every status test either
        /// lists only the allowed statuses or excludes both Canceled and Closed.
        /// </summary>
        void Cancel()
        {
            Model.Status = InvoiceStatus.Canceled;
            SaveOperation();
        }


        DelegateCommand printCommand;

        /// <summary>
        /// Gets the PrintCommand Command.
        /// </summary>
        public ICommand PrintCommand
        {
            get
            {
                return printCommand ?? (printCommand = new DelegateCommand(Print));
            }
        }


        /// <summary>
        /// Nothing is raised when Model is null. The document type is the enum member's name, the
        /// document name is the invoice's own DocumentId, and TemplateEnabled is turned on.
        /// </summary>
        void Print()
        {
            if (Model != null)
            {
                InteractionDocument document = new InteractionDocument();
                document.Parameters.DocumentType = CRMDocumentType.Invoice.ToString();
                document.Parameters.Data.Id = Model.Id;
                document.Parameters.DocumentName = Model.Document.DocumentId;
                document.TemplateEnabled = true;
                InteractionService.Raise(document);
            }
        }

        DelegateCommand printDeliveryNoteCommand;
        /// <summary>
        /// Gets the PrintDeliveryNoteCommand Command.
        /// </summary>
        public ICommand PrintDeliveryNoteCommand
        {
            get
            {
                return printDeliveryNoteCommand ?? (printDeliveryNoteCommand = new DelegateCommand(PrintDeliveryNote));
            }
        }

        /// <summary>
        /// Document-control records are matched by the literal type name "DeliveryNote".
        /// SingleOrDefault throws if more than one matches, and returns null if none match, in which
        /// case nothing is printed. DocumentIdFormat is passed to string.Format with the invoice
        /// serial as argument {0} and the current date as argument {1}.
        /// </summary>
        void PrintDeliveryNote()
        {
            if (Model != null)
            {
                // The service is resolved from the container on every call rather than being held
                // in a field.
                var controlService = Container.Resolve<IServiceBase<DocumentControl>>();
                var control = controlService.GetCollection().Where(x => x.DocumentTypeName == "DeliveryNote").SingleOrDefault();
                if (control == null)
                {
                    return;
                }
                InteractionDocument document = new InteractionDocument();
                document.Parameters.DocumentType = "DeliveryNote";
                document.Parameters.Data.Id = Model.Id;
                // Unlike Print, TemplateEnabled is left unset here. The name is built from the
                // control record's format string, not from DocumentId.
                document.Parameters.DocumentName = string.Format(control.DocumentIdFormat,Model.Document.Serial, System.DateTime.Now);
                InteractionService.Raise(document);
            }
        }


        DelegateCommand copyCommand;
        /// <summary>
        /// Gets the CopyCommand Command.
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                return copyCommand ?? (copyCommand = new DelegateCommand(Copy, CanCopy));
            }
        }

        /// <summary>
        /// This opens the same InvoiceNewV view as Edit. The extra "copy" entry in the query is the
        /// only thing that separates a copy request from an edit.
        /// </summary>
        void Copy()
        {
            UriQuery query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            query.Add("copy", "copy");
            NavigationService.RequestNavigateAction(typeof(InvoiceNewV), query);
        }

        bool CanCopy()
        {
            return true;
        }


        DelegateCommand editCommand;
        /// <summary>
        /// Gets the EditCommand Command.
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                return editCommand ?? (editCommand = new DelegateCommand(Edit, CanEdit));
            }
        }

        /// <summary>
        /// The query carries only the id, with no "copy" key, so InvoiceNewV receives the existing
        /// invoice to edit.
        /// </summary>
        void Edit()
        {
            UriQuery query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(InvoiceNewV), query);
        }

        /// <summary>
        /// Editing is blocked only for Canceled and Closed, so Open, Processed and Recurring
        /// invoices can be edited.
        /// </summary>
        bool CanEdit()
        {
            return ((Model.Status != InvoiceStatus.Canceled)
                    && (Model.Status != InvoiceStatus.Closed));
        }


        DelegateCommand viewCommand;
        /// <summary>
        /// Gets the ViewCommand Command.
        /// </summary>
        public ICommand ViewCommand
        {
            get
            {
                return viewCommand ?? (viewCommand = new DelegateCommand(View, CanView));
            }
        }

        /// <summary>
        /// The read-only InvoiceV view is opened with the invoice id. CanView always allows it.
        /// </summary>
        void View()
        {
            UriQuery query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(InvoiceV), query);
        }

        bool CanView()
        {
            return true;
        }


        DelegateCommand creditNoteCommand;
        /// <summary>
        /// Gets the CreditNoteCommand Command.
        /// </summary>
        public ICommand CreditNoteCommand
        {
            get
            {
                return creditNoteCommand ?? (creditNoteCommand = new DelegateCommand(CreditNote, CanCreditNote));
            }
        }

        /// <summary>
        /// This starts a new credit note linked through "invoiceid". CanCreditNote always returns
        /// true, so the command is offered even for closed or cancelled invoices.
        /// </summary>
        void CreditNote()
        {
            UriQuery query = new UriQuery();
            query.Add("new", "new");
            query.Add("invoiceid", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(CreditNoteNewV), query);
        }

        bool CanCreditNote()
        {
            return true;
        }

        DelegateCommand deliveryCommand;
        /// <summary>
        /// Gets the DeliveryCommand Command.
        /// </summary>
        public ICommand DeliveryCommand
        {
            get
            {
                return deliveryCommand ?? (deliveryCommand = new DelegateCommand(Delivery, CanDelivery));
            }
        }

        /// <summary>
        /// The "new" and "invoiceid" entries ask DeliveryNoteEditV to create a delivery note tied
        /// to this invoice.
        /// </summary>
        void Delivery()
        {
            UriQuery query = new UriQuery();
            query.Add("invoiceid", Model.Id.ToString());
            query.Add("new", "new");
            NavigationService.RequestNavigateAction(typeof(DeliveryNoteEditV), query);
        }

        /// <summary>
        /// This is stricter than CanEdit, because Recurring is also excluded. Delivery is therefore
        /// possible only from Open or Processed.
        /// </summary>
        bool CanDelivery()
        {
            return ((Model.Status != InvoiceStatus.Canceled)
                    && (Model.Status != InvoiceStatus.Closed)
                    && (Model.Status != InvoiceStatus.Recurring));
        }

        DelegateCommand applyPaymentCommand;
        /// <summary>
        /// Gets the ApplyPaymentCommand Command.
        /// </summary>
        public ICommand ApplyPaymentCommand
        {
            get
            {
                return applyPaymentCommand ?? (applyPaymentCommand = new DelegateCommand(ApplyPayment, CanApplyPayment));
            }
        }

        /// <summary>
        /// This opens the receipt form, PaymentEditV, linked to this invoice through the invoiceid
        /// parameter.
        /// </summary>
        void ApplyPayment()
        {
            UriQuery query = new UriQuery();
            query.Add("new", "new");
            query.Add("invoiceid", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(PaymentEditV), query);
        }

        /// <summary>
        /// This uses the same rule as CanEdit: everything except Canceled and Closed, Recurring
        /// included.
        /// </summary>
        bool CanApplyPayment()
        {
            return ((Model.Status != InvoiceStatus.Canceled)
                    && (Model.Status != InvoiceStatus.Closed));
        }

        /// <summary>
        /// The base handler runs first. IsRecurring is updated only when both the context and Model
        /// are non-null; otherwise it keeps its earlier value.
        /// </summary>
        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if ((navigationContext != null) && (Model != null))
            {
                IsRecurring = Model.Status == InvoiceStatus.Recurring;
            }
        }


        /// <summary>
        /// This is the single backing value for both IsRecurring and IsNotRecurring.
        /// </summary>
        private bool isRecurring;

        public bool IsRecurring
        {
            get { return isRecurring; }
            // Both property names are raised because IsNotRecurring has no field or setter of its
            // own. Without the second notification, bindings to it would stay stale. A
            // notification fires even when the value does not change.
            set 
            { 
                isRecurring = value;
                RaisePropertyChanged(() => IsRecurring);
                RaisePropertyChanged(() => IsNotRecurring);
            }
        }

        /// <summary>
        /// This is derived as the negation of isRecurring, so it can never disagree with
        /// IsRecurring.
        /// </summary>
        public bool IsNotRecurring
        {
            get { return !isRecurring; }
        }


        DelegateCommand generateCommand;
        /// <summary>
        /// Gets the GenerateCommand Command.
        /// </summary>
        public ICommand GenerateCommand
        {
            get
            {
                return generateCommand ?? (generateCommand = new DelegateCommand(Generate, CanGenerate));
            }
        }

        /// <summary>
        /// This opens InvoiceGenerationV for this invoice by id. CanGenerate always allows it,
        /// regardless of status.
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
    }
}
