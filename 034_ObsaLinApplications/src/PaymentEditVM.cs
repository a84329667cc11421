/*
 * A Prism view model edits a Receipt that records a customer payment, working with the
 * PaymentLinesVM it is given. The constructor subscribes to customer and document-list events, so
 * confirmations made elsewhere fill in the customer or add payment lines. After a customer is
 * found, the view model copies the customer's details onto the receipt and can offer to add every
 * open invoice as a line. OnNavigatedTo gives ReceiptLines the same Model and restores the payment
 * method, reference and customer text. On save, preSave drops unpaid lines and sets branch, status
 * and method, saving submits the paid documents, and postSave broadcasts an invoice refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Common;
using System.ComponentModel.DataAnnotations;
using System.Collections;
using ObsaLin.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Applications;
using Microsoft.Practices.Prism.Regions;
using Grassland.Foundation.DTO;

namespace ObsaLin.Applications
{
    public class PaymentEditVM : GrasslandEditVM<Receipt>
    {
        #region Services

        [Dependency]
        public PaymentLinesVM ReceiptLines { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Dependency]
        public IServiceBase<PaymentMethod> PaymentMethods { get; set; }

        [Dependency]
        public IServiceBase<ReceiptProcessDTO> ReceiptProcessDTOs { get; set; }
        #endregion Services

        /// <summary>
        /// Each read builds a new one-item list holding the wait message.
        /// </summary>
        public IEnumerable WaitingMessage
        {

            get { return new List<string>() { "Please wait" }; }

        }

        private string seedLogs;
        public string SeedLogs
        {
            get
            {
                return this.seedLogs;
            }
            set
            {
                this.seedLogs = value;
                this.RaisePropertyChanged(() => this.SeedLogs);
            }
        }
        #region properties

        private MultiCurrencyVM multiCurrency;
        /// <summary>
        /// Unity fills this [Dependency] property when it builds the view model, and the setter
        /// then subscribes to ForeignCurrencySelected, so currency choices reach the payment
        /// summary from then on.
        /// </summary>
        [Dependency]
        public MultiCurrencyVM MultiCurrency
        {
            get
            {
                return this.multiCurrency;
            }
            set
            {
                this.multiCurrency = value;
                this.multiCurrency.ForeignCurrencySelected += multiCurrency_ForeignCurrencySelected;
            }
        }
  
        private PaymentMethod selectedPaymentMethod;
        public PaymentMethod SelectedPaymentMethod
        {
            get
            {
                return selectedPaymentMethod;
            }
            set
            {
                this.selectedPaymentMethod = value;
                this.RaisePropertyChanged(() => this.SelectedPaymentMethod);
            }
        }

        [Display(Description = "e.g. Credit Card, Cheque No.")]
        public string PaymentMethodDetail { get; set; }

        private List<PaymentMethod> paymentMethodList;

        /// <summary>
        /// The list is loaded on first read only. It asks the service for methods whose RetailOnly
        /// flag is false, orders them by SortOrder, and selects the first as a side effect. Reading
        /// HasPaymentAlternative also triggers this load.
        /// </summary>
        public List<PaymentMethod> PaymentMethodList
        {
            get
            {
                if (this.paymentMethodList == null)
                {

                    this.paymentMethodList = this.PaymentMethods.GetCollection("it.RetailOnly = false").OrderBy(x => x.SortOrder).ToList();
                    this.SelectedPaymentMethod = this.paymentMethodList.FirstOrDefault();

                }

                return this.paymentMethodList;
            }
        }

        public bool HasPaymentAlternative
        {
            get
            {
                return this.PaymentMethodList.Any();
            }
        }


        /// <summary>
        /// The summary switches currency before UpdateTotal runs, so the recomputed total is
        /// expressed in the newly selected currency.
        /// </summary>
        void multiCurrency_ForeignCurrencySelected(Currency currencySelected)
        {
            this.ReceiptLines.Summary.SetCurrency(currencySelected);
            this.ReceiptLines.UpdateTotal();
        }

        public bool EnableMultiCurrency { get; set; }
        public bool EnableAttachment { get; set; }
        public bool EnableNote { get; set; }

        /// <summary>
        /// The three Enable flags are read from EnterpriseConfiguration once, here, so later
        /// configuration changes do not reach an existing instance.
        /// </summary>
        public PaymentEditVM(IEventAggregator eventService, IConfigurationManager configurationManager)
        {

            eventService.GetEvent<ItemConfirmEvent<Customer>>().Subscribe(customerConfirmed);
            eventService.GetEvent<RefreshEvent<Customer>>().Subscribe(customerRefreshed);

            eventService.GetEvent<ItemConfirmEvent<DocumentListItem>>().Subscribe(documentListItemConfirmed);
            eventService.GetEvent<RefreshEvent<DocumentListItem>>().Subscribe(documentListItemRefreshed);

            this.EnableMultiCurrency = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.MultipleCurrency.Enable);

            this.EnableAttachment = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Attachment.Enable);

            this.EnableNote = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Note.Enable);
        }

        [Dependency]
        public IServiceBase<Invoice> Invoices { get; set; }

        [Dependency]
        public IServiceBase<CreditNote> CreditNotes { get; set; }

        /// <summary>
        /// A confirmed document fills the line the user has selected. If no line is selected, the
        /// document goes into a new line appended to the receipt.
        /// </summary>
        private void documentListItemConfirmed(DocumentListItem item)
        {
            PaymentLineVM lineVM;
            if (this.ReceiptLines.SelectedLine != null)
            {
                lineVM = this.ReceiptLines.SelectedLine;
            }
            else
            {
                lineVM = this.ReceiptLines.AddLine(new ReceiptLine());
            }
            this.ReceiptLines.EnterLineInformation(lineVM, item);

        }

        /// <summary>
        /// A null item is ignored. Every line whose Document equals the refreshed DocumentId is
        /// relinked, and the total is recomputed once after all of them.
        /// </summary>
        private void documentListItemRefreshed(DocumentListItem item)
        {
            if (item == null)
            {
                return;
            }

            this.ReceiptLines.PaymentLines.Where(x => x.Document == item.DocumentId).ToList().ForEach(x => this.ReceiptLines.LinkItem(x));

            this.ReceiptLines.UpdateTotal();
        }
        private CustomerLinkSearchVM customerLink;
        [Dependency]
        public CustomerLinkSearchVM CustomerLink
        {
            get
            {
                return this.customerLink;
            }
            set
            {
                this.customerLink = value;
                this.RaisePropertyChanged(() => this.CustomerLink);
                this.customerLink.Found += customerLink_Found;
                this.customerLink.NotFound += customerLink_NotFound;
                // The {0} placeholder takes the search text, so the name North Farm becomes
                // it.Name = 'North Farm'.
                this.customerLink.QueryFormat = "it.Name = '{0}'";
            }
        }

        void customerLink_NotFound()
        {
            resetCustomer();
        }

        /// <summary>
        /// The customer's details are copied onto the receipt first. The offer to add open invoices
        /// appears only while the receipt has no lines, and invoices are added only if the user
        /// confirms the dialog.
        /// </summary>
        void customerLink_Found(Customer item)
        {
            confirmCustomer(item);
            var parameter1 = new Tuple<string, object>("Customer", item);
            var parameter2 = new Tuple<string, object>("Payment", this.Model);
            if (this.Model.ReceiptLines.Any())
                return;
            this.InteractionService.Raise(new Confirmation
            {

                Title = "GraSeeds",
                Content = "Adding all Open Invoice from this customer?"

            }, answer =>
            {
                if ((answer as Confirmation).Confirmed)
                {

                    addOpenInvoices();
                }

            });

        }


        /// <summary>
        /// When HandleEvent is false the confirmation is ignored. Otherwise the customer is not
        /// copied directly but looked up again by id through CustomerLink.
        /// </summary>
        private void customerConfirmed(Customer item)
        {
            if (!this.HandleEvent) { return; }
            this.CustomerLink.FindById(item.Id.ToString());
        }

        /// <summary>
        /// Nothing happens without a CustomerId. Each document returned for the customer query
        /// becomes a new line. PaymentValue is set to 0 after EnterLineInformation, overriding
        /// whatever amount that call entered, so the added invoices start with nothing paid.
        /// </summary>
        private void addOpenInvoices()
        {
            if (this.Model.CustomerId.HasValue)
            {
                var query = new UriQuery();

                query.Add("customerId", this.Model.CustomerId.ToString());

                this.ReceiptLines.DocumentListItems.GetCollection(query.ToString()).ToList().ForEach(x =>
                {

                    var lineVM = this.ReceiptLines.AddLine(new ReceiptLine());
                    this.ReceiptLines.EnterLineInformation(lineVM, x);
                    lineVM.Model.PaymentValue = 0;
                });
            }
        }

        /// <summary>
        /// Only a refresh of the receipt's current customer triggers a new lookup. Refreshes for
        /// other customers are ignored.
        /// </summary>
        private void customerRefreshed(Customer item)
        {
            if (this.Model.CustomerId != null)
            {
                if (this.Model.CustomerId.Value == item.Id)
                {
                    this.CustomerLink.FindById(item.Id.ToString());
                }
            }
        }

        private void confirmCustomer(Customer item)
        {
            this.Model.CustomerId = item.Id;
            this.Model.CustomerName = item.Name;
            // Assigning QueryText also runs its setter, which clears the cached suggestions and
            // writes the name to CustomerName again.
            this.QueryText = item.Name;
            this.Model.CustomerContactPerson = item.ContactPerson;
            this.Model.Address = item.Address;
            this.Model.CustomerFax = item.Fax;
            this.Model.PhonePrimary = item.PhonePrimary;
            this.Model.CustomerEmail = item.Email;
        }

        /// <summary>
        /// CustomerName is not cleared here, so the text typed in the search box stays as the
        /// receipt's customer name.
        /// </summary>
        private void resetCustomer()
        {
            this.Model.CustomerId = null;
            this.Model.CustomerContactPerson = string.Empty;
            this.Model.Address = string.Empty;
            this.Model.CustomerFax = string.Empty;
            this.Model.PhonePrimary = string.Empty;
            this.Model.CustomerEmail = string.Empty;
        }

        private string queryText;
        [Required]
        public string QueryText
        {
            get
            {
                return this.queryText;
            }
            set
            {
                // The setter clears the cached suggestions, tells the view QueryCollection
                // changed, and mirrors the text into Model.CustomerName. Model must therefore
                // exist before this property is set.
                this.queryText = value;
                this.RaisePropertyChanged(() => this.QueryText);
                this._QueryCollection = null;
                this.RaisePropertyChanged(() => QueryCollection);
                this.Model.CustomerName = queryText;
            }
        }

        public IEnumerable _QueryCollection;
        /// <summary>
        /// Every read runs a new service query, so the backing field only holds the result of the
        /// latest read.
        /// </summary>
        public IEnumerable QueryCollection
        {
            get
            {
                Query(this.QueryText);
                return _QueryCollection;
            }
        }
        /// <summary>
        /// The search looks up customers by Name and asks for a page of at most five results.
        /// </summary>
        private void Query(string text)
        {

            var result = this.CustomerLink.Service.Query(new QueryModel() { PageSize = 5, Type = "Name", SearchText = text });
            this._QueryCollection = result.List;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (navigationContext != null)
            {
                // ReceiptLines and this view model then share one Receipt instance, so lines added
                // through either are saved together.
                this.ReceiptLines.Model = this.Model;
                // The receipt's stored method is selected, else the first method in SortOrder.
                this.SelectedPaymentMethod = this.PaymentMethodList.FirstOrDefault(x => x.Id == this.Model.PaymentMethodId) ?? this.PaymentMethodList.FirstOrDefault();
                // The detail box shows the stored reference, which preSave writes back.
                this.PaymentMethodDetail = this.Model.PaymentReference;
                this.RaisePropertyChanged(() => this.PaymentMethodDetail);

                // Customer text is restored from the model only when the box is still empty. The
                // assignment writes the same name back to CustomerName.
                if (string.IsNullOrEmpty(this.QueryText))
                {
                    if (!string.IsNullOrEmpty(this.Model.CustomerName))
                    {
                        this.QueryText = this.Model.CustomerName;
                    }
                }

                // An invoiceid parameter adds one line for that document, and the search box takes
                // the document's customer name.
                if (!string.IsNullOrEmpty(navigationContext.Parameters["invoiceid"]))
                {
                    var invoiceId = navigationContext.Parameters["invoiceid"];

                    var item = this.ReceiptLines.DocumentListItems.GetItem(navigationContext.Parameters.ToString());
                    var lineVM = this.ReceiptLines.AddLine(new ReceiptLine());
                    this.ReceiptLines.EnterLineInformation(lineVM, item);
                    this.QueryText = item.CustomerName;
                }
            }

        }

        private void invoiceConfirmed(Invoice invoice)
        {
        }

        #endregion properties

        #region navigation
        private DelegateCommand<string> navigateCommand;
        public ICommand NavigateCommand
        {
            get
            {
                // The command is created on first read and reused after that.
                return this.navigateCommand ?? (this.navigateCommand = new DelegateCommand<string>(this.Navigate, this.CanNavigate));
            }
        }

        private void Navigate(string item)
        {
            // The argument is ignored, and the customer list is always opened in view mode.
            this.NavigationService.RequestNavigateData(typeof(CustomerListV), DisplayMode.View, null);
        }

        private bool CanNavigate(string item)
        {
            return true;
        }
        #endregion navigation

        #region services
        [Dependency]
        public IServiceBase<PaymentReportItem> Payments { get; set; }

        /// <summary>
        /// The base save runs first. Then every line that is linked to a document and marked Paid
        /// is sent as a (DocumentId, DocumentType) pair. For example, a paid invoice 12 and an
        /// unpaid credit note 5 give a list with only invoice 12's pair. The base result is
        /// returned unchanged.
        /// </summary>
        protected override Receipt saving(Receipt model)
        {
            var result = base.saving(model);

            var paymentTuples = this.ReceiptLines.PaymentLines.Where(x => x.DocumentId.HasValue && x.Paid).Select(x => new Tuple<int, string>(x.DocumentId.Value, x.DocumentType));
            this.ReceiptProcessDTOs.Submit(new ReceiptProcessDTO()
            {
                Receipt = this.Model,
                PaidDocumentList = paymentTuples.ToList()
            });
          

            return result;
        }

        protected override bool preSave(out bool isNew)
        {
            // Lines with Pay unset are removed before saving. The ToList snapshot lets Remove
            // change PaymentLines without touching the sequence being iterated.
            this.ReceiptLines.PaymentLines.Where(x => !x.Pay).ToList().ForEach(x => this.ReceiptLines.Remove(x));

            // The configured branch is used only when its id is positive and the receipt has no
            // branch yet, so an existing BranchId is kept.
            Int32 branchId = ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Branch.CurrentBranchId);
            if (branchId > 0)
            {
                if (!this.Model.BranchId.HasValue)
                {
                    this.Model.BranchId = branchId;
                }
            }

            // New receipts start as Paid. Saving an existing one marks its document for a
            // revision update. IsNew is read after the base preSave, so the base call may set it.
            var result = base.preSave(out isNew);
            if (this.IsNew)
            {
                this.Model.Status = ReceiptStatus.Paid;
            }
            else
            {
                this.Model.Document.UpdateRevision = true;
            }

            // PaymentMethodId is kept when no method is selected. PaymentReference is always
            // overwritten with the detail text, even when that text is empty or null.
            if (this.SelectedPaymentMethod != null)
            {
                this.Model.PaymentMethodId = this.SelectedPaymentMethod.Id;
            }
            this.Model.PaymentReference = this.PaymentMethodDetail;

            return result;
        }
        #endregion services

        #region commands

        private DelegateCommand previewCommand;
        public ICommand PreviewCommand
        {
            get { return this.previewCommand ?? (this.previewCommand = new DelegateCommand(this.Preview, this.CanPreview)); }
        }

        private void Preview()
        {
            // The preview shows the current summary and a placeholder document number. These
            // values are written into the live model; the document id is put back once the
            // preview is requested.
            this.Model.Summary = this.ReceiptLines.Summary.Items;
            var documentId = this.Model.DocumentId;
            this.Model.DocumentId = "***PREVIEW***";
            var dataContainer = new DocumentViewData();
            dataContainer.Data.Id = this.Model.Id;
            dataContainer.DocumentName = "Preview";
            dataContainer.Data.Model = this.Model;
            dataContainer.Data.IsPreview = true;
            this.NavigationService.RequestDocument(typeof(Receipt), dataContainer);
            this.Model.DocumentId = documentId;
        }

        private bool CanPreview()
        {
            return true;
        }
        #endregion command

        /// <summary>
        /// After a successful save, a RefreshEvent&lt;Invoice&gt; with a null payload is published,
        /// so invoice views can reload the documents this payment touched.
        /// </summary>
        protected override bool postSave(System.Threading.Tasks.Task<Receipt> task, bool isNew)
        {
            var result = base.postSave(task, isNew);
            if (result)
            {
                this.EventService.GetEvent<RefreshEvent<Invoice>>().Publish(null);
            }

            return result;
        }

        /// <summary>
        /// Accepting needs at least one payment line before the base rules are consulted.
        /// </summary>
        protected override bool CanAccept()
        {
            if (!this.ReceiptLines.PaymentLines.Any())
            {
                return false;
            }

            return base.CanAccept();
        }

        /// <summary>
        /// Saving is blocked the same way while there are no lines. If preSave removes every line
        /// because none has Pay set, the receipt is still saved with no lines.
        /// </summary>
        protected override bool CanSave()
        {
            if (!this.ReceiptLines.PaymentLines.Any())
            {
                return false;
            }
            return base.CanSave();
        }
    }
}
