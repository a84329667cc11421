/*
 * View model for a single invoice. The constructor reads feature switches and the unit value
 * format from configuration, and Unity then injects the currency service and recurring-document
 * model. On navigation to the view, it reorders the lines, sets the summary currency and totals,
 * and loads recurring settings for recurring invoices. It also requests the invoice action menu
 * and removes it again on navigation away. Two commands open a product or a payment by id.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Windows.Input;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using ObsaLin.Common;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    public class InvoiceVM : CRMDocumentViewVM<Invoice>
    {
 
        /// <summary>
        /// Configuration is read once here, so a later change to these settings does not reach an
        /// existing instance.
        /// </summary>
        public InvoiceVM(Grassland.Enterprise.Applications.SummaryVM summary, IConfigurationManager configurationManager)
        {
            includes = new[]
            {
                "InvoiceLines",
                    "ReceiptLines.Receipt",
                    "SalesOrders"
                };

            Summary = summary;
            EnableSalesPerson = configurationManager.Set<CRMConfiguration>().Get(x => x.SalesPerson.Enable);
            SerialInDescription = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.RecordSerialInDescription);
            EnableMultiCurrency = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.MultipleCurrency.Enable);
            EnableAttachment = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Attachment.Enable);
            EnableNote = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Note.Enable);
            EnableTaxCode = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.EnableTaxCode);

            EnableSalesOrder = configurationManager.Set<CRMConfiguration>().Get(x => x.SalesOrder.Enable);
            unitValueFormat = configurationManager.Set<CRMConfiguration>().Get(x => x.Invoicing.UnitValueFormat);
        }
        /// <summary>
        /// Unity sets [Dependency] properties after the constructor has run, so the constructor
        /// cannot use this property or RecurringInvoice.
        /// </summary>
        [Dependency]
        public IServiceBase<Currency> Currencies { set; get; }
        RecurringDocumentVM recurringInvoice;
        [Dependency]
        public RecurringDocumentVM RecurringInvoice
        {
            
            set
            {
                recurringInvoice = value;
                RaisePropertyChanged(() => RecurringInvoice);
            }
            get
            {
                return recurringInvoice;
            }
        }
        bool enableRecurring;
        /// <summary>
        /// In this class, only OnNavigatedTo sets this flag, and only to true for recurring
        /// invoices.
        /// </summary>
        public bool EnableRecurring
        {
            set
            {
                enableRecurring = value;
                RaisePropertyChanged(() => EnableRecurring);
            }
            get
            {
                return enableRecurring;
            }
        }
        public bool SerialInDescription { get; set; }
        public bool EnableMultiCurrency { set; get; }
        public bool EnableAttachment { get; set; }
        public bool EnableNote { get; set; }
        public bool EnableTaxCode { set; get; }
        public bool EnableSalesPerson { get; set; }
        public bool EnableSalesOrder { set; get; }
        string unitValueFormat;
        /// <summary>
        /// Read-only; the value comes from the CRM invoicing configuration in the constructor.
        /// </summary>
        public string UnitValueFormat
        {
            get
            {
                return unitValueFormat;
            }
        }
        public Grassland.Enterprise.Applications.SummaryVM Summary { set; get; }
        /// <summary>
        /// The base handler runs first, and Model is read only after it returns.
        /// </summary>
        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            if (navigationContext != null)
            {
                if (Model != null)
                {
                    // Replaces the line collection with a new TrackableCollection ordered by
                    // Order, so lines with Order 3, 1, 2 appear as 1, 2, 3.
                    Model.InvoiceLines =
                        new TrackableCollection<InvoiceLine>(Model.InvoiceLines.OrderBy(x => x.Order));

                    // Summary.Currency must be set before the next line, because that line reads
                    // its ForeignCurrencyId and passes it to GetItem as a string.
                    Summary.Currency = Model.Currency;
                    Summary.SetCurrency(Currencies.GetItem(Summary.Currency.ForeignCurrencyId.ToString()));
                    Summary.ShowSummary(Model.Summary);

                    // The recurring settings stored in the invoice's extension are pushed into the
                    // injected RecurringInvoice model, and the change is raised so bindings
                    // refresh.
                    if (Model.Status == InvoiceStatus.Recurring)
                    {
                        EnableRecurring = true;
                        RecurringInvoice.SetParameters(Model.Extension.Recurring);
                        RaisePropertyChanged(() => RecurringInvoice);
                    }
                }
            }

            // This check sits outside the navigationContext test, so the action menu is requested
            // whenever a Model exists, with the invoice id in the query.
            if (Model != null)
            {
                UriQuery q = new UriQuery();
                q.Add("id", Model.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(InvoiceActionV), q);
            }

        }

        /// <summary>
        /// Removes the contextual menu that OnNavigatedTo requested.
        /// </summary>
        public override void OnNavigatedFrom(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            NavigationService.RemoveContextualMenu(typeof(InvoiceActionV));
        }
        /// <summary>
        /// Created on first access and then reused.
        /// </summary>
        DelegateCommand<int?> viewCommand;
        public ICommand ViewCommand =>
            viewCommand ?? (viewCommand = new DelegateCommand<int?>(View));

        private void View(int? item)
        {
            // A null product id is ignored, so nothing navigates.
            if (item.HasValue)
            {
                UriQuery q = new UriQuery();
                q.Add("id", item.Value.ToString());
                NavigationService.RequestNavigateAction(typeof(Grassland.Enterprise.Applications.ProductEditV), q);
            }
        }
        DelegateCommand<int> viewPaymentCommand;
        public ICommand ViewPaymentCommand =>
            viewPaymentCommand ?? (viewPaymentCommand = new DelegateCommand<int>(ViewPayment));

        /// <summary>
        /// Opens the payment view with the given id in the query.
        /// </summary>
        private void ViewPayment(int id)
        {
            UriQuery q = new UriQuery();
            q.Add("id", id.ToString());
            NavigationService.RequestNavigateAction(typeof(PaymentV), q);
        }

    }
}
