/*
 * Holds the view model that shows one receipt, a ribbon action view model acting on that receipt,
 * and empty view and side-bar classes that carry only attributes. On navigation in, the receipt's
 * lines are re-sorted and a contextual ribbon for ReceiptActionV is requested with the receipt id.
 * The summary is then given the currency and the sorted lines, and navigation out removes that
 * ribbon. ReceiptActionVM reads configuration and authorization once in its constructor, then
 * offers print, cancel, status-change and view actions, loading print templates on first use.
 */
namespace ObsaLin.Applications
{
    using Grassland.Applications;
    using ObsaLin.Common;
    using Grassland.Declarative;
    using Grassland.Domain;
    using Grassland.Enterprise.Common;
    using Grassland.Enterprise.Domain;
    using Grassland.Foundation;
    using Grassland.Infrastructure;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Unity;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    #region Partial View Model

    public class PaymentVM : CRMDocumentViewVM<Receipt>
    {
        #region Commands

        /// <summary>
        /// Created on the first read of ViewInvoiceCommand and reused after that.
        /// </summary>
        DelegateCommand<int> viewInvoiceCommand;

        #endregion

        #region Ctor

        public PaymentVM(ReceiptSummaryVM summary, IConfigurationManager configurationManager)
        {
            // Names related paths of the receipt in the inherited includes field: its lines with
            // their invoices, and its payment method.
            this.includes = new string[] { "ReceiptLines.Invoice", "PaymentMethod" };
            this.Summary = summary;

            // All three flags are read once here, so later configuration changes do not reach this
            // instance.
            this.EnableMultiCurrency =
                configurationManager.Set<EnterpriseConfiguration>().Get(x => x.MultipleCurrency.Enable);
            this.EnableAttachment = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Attachment.Enable);
            this.EnableNote = configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Note.Enable);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set by Unity after construction, so it is not usable in the constructor; OnNavigatedTo
        /// reads it.
        /// </summary>
        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }

        public bool EnableMultiCurrency { get; set; }

        public bool EnableAttachment { get; set; }

        public bool EnableNote { get; set; }

        public ReceiptSummaryVM Summary { get; set; }

        #endregion

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // With no model loaded by the base call, the lines, ribbon and summary are left
            // untouched.
            if (this.Model != null)
            {
                // Replaces the collection with a new one sorted by Order, so lines with orders 3,
                // 1, 2 come out as 1, 2, 3.
                this.Model.ReceiptLines = new TrackableCollection<ReceiptLine>(
                    this.Model.ReceiptLines.OrderBy(x => x.Order));

                this.NavigationService.RequestContextualMenu(
                    typeof(ReceiptActionV),
                    new UriQuery { { "id", this.Model.Id.ToString() } });
                // Summary.Currency must be set first, because the next line reads
                // ForeignCurrencyId from it.
                this.Summary.Currency = this.Model.Currency;
                this.Summary.SetCurrency(this.Currencies.GetItem(this.Summary.Currency.ForeignCurrencyId.ToString()));
                this.Summary.UpdateSummary(this.Model.ReceiptLines);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Undoes the contextual ribbon requested in OnNavigatedTo.
            this.NavigationService.RemoveContextualMenu(typeof(ReceiptActionV));
        }

        #region Commands

        public ICommand ViewInvoiceCommand
        {
            get
            {
                return this.viewInvoiceCommand ?? (this.viewInvoiceCommand = new DelegateCommand<int>(this.ViewInvoice));
            }
        }

        /// <summary>
        /// The command parameter is passed as the "id" query value to InvoiceV.
        /// </summary>
        void ViewInvoice(int invoice)
        {
            this.NavigationService.RequestNavigateAction(typeof(InvoiceV), new UriQuery { { "id", invoice.ToString() } });
        }

        #endregion

        #region Methods

        public bool HasPaymentAlternative
        {
            get
            {
                // False when no model is loaded; otherwise true only when a payment method id is
                // set.
                return this.Model == null ? default(bool) : this.Model.PaymentMethodId != null;
            }
        }

        #endregion
    }

    #endregion

    #region Parial Action V/VM

    [RibbonContextual("Receipt", "Green")]
    public class ReceiptActionV : ActionV
    {
    }

    [AutoCommands]
    public class ReceiptActionVM : ActionVM<Receipt>
    {
        /// <summary>
        /// Cache behind PrintTemplates; null until first read.
        /// </summary>
        private List<DocumentTemplate> printTemplates;

        #region Ctor

        public ReceiptActionVM(IConfigurationManager configurationManager, IGrasslandSecurityGuard secGuard)
        {
            // When template selection is off, every action in each group with Split set is
            // switched back to false.
            if(!configurationManager.Set<EnterpriseConfiguration>().Get(x=>x.Template.TemplateSelection))
            {
                this.ActionGroups.ForEach(x => x.Actions.Where(y => y.Split).ToList().ForEach(y => y.Split = false));
            }

            // Authorization is checked once at construction, so a rights change needs a new
            // instance.
            this.EnableCancel =
                secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Receipt.Process.Cancel));
            this.EnableChangeStatus =
                secGuard.Authorized(RuleSet<CRMAuthorizationRules>.Rule(x => x.Receipt.Process.ChangeStatus));
        }

        #endregion

        [Dependency]
        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }

        public bool EnableCancel { get; set; }

        public bool EnableChangeStatus { get; set; }

        #region ActionTabs

        /// <summary>
        /// SplitOptions names the PrintTemplates property; Print itself sends no template.
        /// </summary>
        [AutoCommand, GrasslandActionTab("Print", GroupName = "View", Icon = "Print", Color = "DarkGray", SplitOptions = "PrintTemplates")]
        void Print()
        {
            var data = new DocumentViewData();
            data.Data.Id = this.Model.Id;
            data.DocumentName = this.Model.Document.DocumentId;
            this.NavigationService.RequestDocument(typeof(Receipt), data);
        }

        bool canCancel()
        {
            // False without the cancel right, or when the receipt is already canceled.
            if (!this.EnableCancel)
                return false;

            return this.Model.Status != ReceiptStatus.Canceled;
        }

        [AutoCommand, GrasslandActionTab("Cancel", GroupName = "Operation", Icon = "Times", Color = "#ea5238")]
        void Cancel()
        {
            this.InteractionService.Raise(
                new Microsoft.Practices.Prism.Interactivity.InteractionRequest.Confirmation
                {
                    Title = "Cancel Confirmation",
                    Content = $"Are you sure you want to cancel {this.ItemIdentifier(this.Model)}?"
                },
                cf =>
                {
                    // The status is set on the model before saving, and the invoice refresh event
                    // is published only when SaveOperation returns true.
                    if ((cf as Microsoft.Practices.Prism.Interactivity.InteractionRequest.Confirmation).Confirmed)
                    {
                        this.Model.Status = ReceiptStatus.Canceled;
                        if (this.SaveOperation())
                        {
                            this.EventService.GetEvent<Grassland.Infrastructure.Event.RefreshEvent<Invoice>>().Publish(null);
                        }
                    }
                });
        }

        [AutoCommand, GrasslandActionTab("changeStatus", GroupName = "Operation", Icon = "FlagCheckered")]
        void changeStatus()
        {
            // Passes the runtime type's assembly-qualified name together with the id.
            this.NavigationService.RequestNavigateAction(typeof(DocumentStatusChangeV), new UriQuery { { "type", this.Model.GetType().AssemblyQualifiedName }, { "id", this.Model.Id.ToString() } });
        }

        public bool canChangeStatus()
        {
            // Depends only on the right read in the constructor, not on the receipt's status.
            return this.EnableChangeStatus;
        }

        #endregion
        
        #region Invisible

        [AutoCommand, GrasslandActionTab("View", GroupName = "Edit", Icon = "FileTextOutline", Color = "CornFlowerBlue")]
        void View()
        {
            this.NavigationService.RequestNavigateAction(
                typeof(PaymentV),
                new UriQuery { { "id", this.Model.Id.ToString() } });
        }

        #endregion

        #region Split Print

        public List<DocumentTemplate> PrintTemplates
        {
            get
            {
                // Queried once with this filter and then cached, so templates added later are not
                // listed.
                return this.printTemplates ?? (this.printTemplates = this.DocumentTemplates
                                                   .GetCollection("it.DocumentType = 'Receipt'").ToList());
            }
        }
        
        [AutoCommand]
        void SplitPrint(DocumentTemplate documentTemplate)
        {
            // Reloads the template by id and replaces the passed instance.
            documentTemplate = this.DocumentTemplates.GetItem(documentTemplate.Id.ToString());

            // The template is fetched even when no model is loaded, but nothing is sent then.
            if (this.Model != null)
            {
                var data = new DocumentViewData();
                data.Data.Id = this.Model.Id;
                data.DocumentName = this.Model.Document.DocumentId;
                data.Data.Template = documentTemplate;
                this.NavigationService.RequestDocument(typeof(Receipt), data);
            }
        }

        #endregion

    }

    #endregion

    #region Partial SideBar V/VM

    [SideBar(Domain = typeof(Receipt))]
    public class ReceiptMenuV : MenuItemV
    {
    }
    
    #endregion
}
