/*
 * Backs the start page. Feature flags read from the CRM configuration decide which shortcuts
 * apply. GoToCommand turns a string key from the view into a navigation request, and
 * GenerateInvoiceCommand opens invoice generation. Each time the page is navigated to, it recounts
 * how many documents the recurring invoices produce and publishes that count as GenerationCount.
 * NavigationService and Invoices arrive by property injection, so they are usable only after
 * construction, in the commands and navigation callbacks.
 */
#region Using Directives

using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure;
using ObsaLin.Common;
using Grassland.Infrastructure.Navigation;
using Grassland.Enterprise.Applications;
using Microsoft.Practices.Prism;

#endregion

namespace ObsaLin.Applications
{
    public class StartHereVM : NotificationObject, INavigationAware
    {
        #region Constructors

        /// <summary>
        /// The three flags are read once here. Their setters raise no change notification, so later
        /// assignments do not reach bindings on their own.
        /// </summary>
        public StartHereVM(IConfigurationManager configurationManager)
        {
            EnableRecurringInvoice = configurationManager.Set<CRMConfiguration>()
                                                 .Get(x => x.Invoicing.EnableRecurring);

            EnableCreditNote = configurationManager.Set<CRMConfiguration>()
                                                 .Get(x => x.CreditNote.Enable);

            EnableQuotation = configurationManager.Set<CRMConfiguration>()
                                                 .Get(x => x.Quotation.Enable);
        }

        #endregion

        #region Properties

        #region Commands Properties

        DelegateCommand<string> goToCommand;
        public ICommand GoToCommand
        {
            get
            {
                return goToCommand ?? (goToCommand = new DelegateCommand<string>(GoTo));
            }
        }

        #endregion

        #region Dependencies Properties

        /// <summary>
        /// Filled by Unity after the constructor runs, so the constructor cannot use it.
        /// </summary>
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        public bool EnableRecurringInvoice { get; set; }

        public bool EnableCreditNote { get; set; }

        public bool EnableQuotation { get; set; }

        [Dependency]
        public IInvoiceService Invoices { get; set; }

        #endregion

        #endregion

        #region Functions

        int generationCount;
        public int GenerationCount
        {
            get
            {
                return generationCount;
            }
            set
            {
                generationCount = value;

                // Raises PropertyChanged on every set, even when the value is unchanged.
                RaisePropertyChanged(() => this.GenerationCount);
            }
        }

        private void GoTo(string item)
        {
            // Action views get new=new and view=MaxUp. A key that matches no case does nothing.
            UriQuery query = new UriQuery();
            query.Add("new", "new");
            query.Add("view", PaneView.MaxUp.ToString());

            switch (item)
            {
                case "AddQuotation":
                    NavigationService.RequestNavigateAction(typeof(QuotationNewV), query);
                    break;

                case "AddInvoice":
                    NavigationService.RequestNavigateAction(typeof(InvoiceNewV), query);
                    break;

                case "AddPayment":
                    NavigationService.RequestNavigateAction(typeof(PaymentEditV), query);
                    break;

                case "AddCustomer":
                    NavigationService.RequestNavigateAction(typeof(CustomerEditV), query);
                    break;

                case "AddProduct":
                    NavigationService.RequestNavigateAction(typeof(Grassland.Enterprise.Applications.ProductEditV), query);
                    break;

                case "AddRecurringInvoice":
                    // Adds recurring to the shared query, so InvoiceNewV receives new, view and
                    // recurring.
                    query.Add("recurring", "recurring");
                    NavigationService.RequestNavigateAction(typeof(InvoiceNewV), query);
                    break;

                // The list cases navigate by data and do not pass the query built above.
                case "Quotations":
                    NavigationService.RequestNavigateData(typeof(QuotationsV));
                    break;

                case "Invoices":
                    NavigationService.RequestNavigateData(typeof(InvoicesV));
                    break;

                case "Payments":
                    NavigationService.RequestNavigateData(typeof(ReceiptsAsyncV));
                    break;

                case "CreditNotes":
                    NavigationService.RequestNavigateData(typeof(CreditNotesV));
                    break;

                case "Customers":
                    NavigationService.RequestNavigateData(typeof(CustomersV));
                    break;

                case "Products":
                    NavigationService.RequestNavigateData(typeof(Grassland.Enterprise.Applications.ProductsV));
                    break;

                case "RecurringInvoices":
                    // A separate query carrying only recurring is passed to the invoice list
                    // together with DisplayMode.View.
                    UriQuery q = new UriQuery();
                    q.Add("recurring", "recurring");
                    NavigationService.RequestNavigateData(typeof(InvoicesV), DisplayMode.View, q);
                    break;
            }
        }

        #endregion

        #region INavigationAware Members

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so Prism reuses an existing instance when the page is navigated to
            // again.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A null context skips the recount and keeps the previous GenerationCount.
            if (navigationContext == null) return;

            // Sums how many documents Generates returns for each recurring invoice. For example,
            // two invoices that yield 2 and 1 documents give a GenerationCount of 3.
            var invoices = Invoices.GetAllRecurringInvoices();
            var invoiceGenerator = new DocumentRecurringGenerator();
            GenerationCount = invoices.Sum(x => invoiceGenerator.Generates(x).Count());
        }


        DelegateCommand generateInvoiceCommand;
        public ICommand GenerateInvoiceCommand
        {
            get
            {
                return generateInvoiceCommand ??
                    (generateInvoiceCommand = new DelegateCommand(GenerateInvoice));
            }
        }

        private void GenerateInvoice()
        {
            // Opens InvoiceGenerationV with no parameters.
            NavigationService.RequestNavigateAction(typeof(InvoiceGenerationV));
        }

        #endregion
    }
}
