/*
 * Drives the invoice list screen. It picks which invoice statuses to load on each navigation and
 * filters loaded items by invoice number, customer name or a date range. Selecting an item in view
 * mode opens that invoice's action menu, and leaving the screen removes it. Commands open an
 * invoice's customer or a linked document, and any published invoice refresh event reloads the
 * list through the base collection.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Business;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class InvoicesVM : GrasslandCollectionVM<InvoiceListItem>
    {
        bool showDateRangeFilter;
        DelegateCommand<InvoiceListItem> viewCustomerCommand;
        DelegateCommand<InvoiceListItemDetail> viewDocumentCommand;

        public InvoicesVM(IEventAggregator eventService)
            : base(eventService)
        {
            this.DateTimeFilter = new DateTimeFilterVM();
            // Each entry pairs a predicate (item, filter text) with the label that SelectedFilter
            // holds; the "Invoice Date" label must stay identical to the strings compared in
            // search and SelectedFilter.
            this.FilterActions = new List<Tuple<Func<InvoiceListItem, string, bool>, string>>(){
                    new Tuple<Func<InvoiceListItem, string, bool>, string>((x, y) => {
                        // Empty filter text matches every invoice.
                        if (string.IsNullOrEmpty(y))
                            return true;

                        int d = 0;
                        // Text that does not parse leaves d at 0, so "abc" matches only an invoice
                        // whose Serial is 0.
                        int.TryParse(y, out d);

                        return x.Serial == d; }, "Invoice No"),
                    new Tuple<Func<InvoiceListItem, string, bool>, string>((x, y) => {
                        return FilterHelper.TextFilter(x.CustomerName, y, true); }, "Customer"),
                    new Tuple<Func<InvoiceListItem, string, bool>, string>((x, y) => {
                        // Always passes; the real date-range test for this label is done in the
                        // search override.
                        return true; }, "Invoice Date")
                };

            // Any Invoice refresh event reloads the whole list; the published invoice itself is
            // ignored.
            eventService.GetEvent<RefreshEvent<Invoice>>().Subscribe(this.InvoiceListRefresh);

            // Default list excludes Draft and Canceled invoices; OnNavigatedTo resets the same query
            // on each visit.
            this.query = DocumentStatusQuery.GenerateNot(InvoiceStatus.Draft, InvoiceStatus.Canceled);
            // Asks for each invoice's CreditNotes to be loaded together with the list.
            this.includes = new string[] { "CreditNotes" };
        }

        private void InvoiceListRefresh(Invoice item)
        {
            base.Refresh();
        }

        public override Type ItemEditView
        {
            get
            {
                return typeof(InvoiceNewV);
            }
        }

        /// <summary>
        /// New and edit share the same view type.
        /// </summary>
        public override Type ItemNewView
        {
            get
            {
                return typeof(InvoiceNewV);
            }
        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(InvoiceV);
            }
        }

        protected override void SelectItem(InvoiceListItem item)
        {
            base.SelectItem(item);

            // The action menu for the selected invoice is only requested in view mode, keyed by
            // its id.
            if (item != null && this.Mode == DisplayMode.View)
            {
                var query = new UriQuery()
                    { 
                        { "id", item.Id.ToString() }
                    };
                this.NavigationService.RequestContextualMenu(typeof(InvoiceActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            // Removes the action menu opened by SelectItem so it does not stay after leaving the
            // list.
            this.NavigationService.RemoveContextualMenu(typeof(InvoiceActionV));
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A null context returns without calling the base and keeps the previous query.
            if (navigationContext == null) return;

            var paraRecurring = navigationContext.Parameters["recurring"];
            // Any non-empty "recurring" value switches to recurring invoices only; otherwise the
            // default excluding Draft and Canceled is restored, so the filter from an earlier
            // visit does not carry over.
            if (!string.IsNullOrEmpty(paraRecurring))
            {
                this.query = DocumentStatusQuery.Generate(InvoiceStatus.Recurring);
            }
            else
            {
                this.query = DocumentStatusQuery.GenerateNot(InvoiceStatus.Draft, InvoiceStatus.Canceled);
            }

            // The base call comes after the query is set, so it sees this visit's query.
            base.OnNavigatedTo(navigationContext);
        }

        /// <summary>
        /// Null when the controller does not implement IInvoiceService.
        /// </summary>
        public IInvoiceService Invoices { get { return this.Controller as IInvoiceService; } }

        public override bool CanUpdate
        {
            get
            {
                // Always false, so this list never reports that it can update.
                return false;
            }
        }

        protected override bool search(InvoiceListItem item)
        {
            // Without filter actions every item passes.
            if (this.FilterActions == null) return true;

            if (this.SelectedFilter == "Invoice Date")
            {
                // FromDate is inclusive and ToDate exclusive: with From 1 May and To 2 May, an
                // invoice dated 1 May passes and one dated 2 May does not.
                return item.Date >= this.DateTimeFilter.FromDate && item.Date < this.DateTimeFilter.ToDate;
            }
            else
            {
                return base.search(item);
            }
        }

        public DateTimeFilterVM DateTimeFilter { get; set; }

        public override string SelectedFilter
        {
            get
            {
                return base.SelectedFilter;
            }
            set
            {
                base.SelectedFilter = value;

                // The date range controls only show while the "Invoice Date" filter is selected.
                if (value == "Invoice Date")
                {
                    this.ShowDateRangeFilter = true;
                }
                else
                {
                    this.ShowDateRangeFilter = false;
                }
            }
        }

        public bool ShowDateRangeFilter
        {
            get { return this.showDateRangeFilter; }
            set
            {
                this.showDateRangeFilter = value;
                // Notifies bindings so the date range controls show or hide at once.
                this.RaisePropertyChanged(() => this.ShowDateRangeFilter);
            }
        }
        public ICommand ViewCustomerCommand
        {
            get
            {
                // Created on first read; later reads return the same command instance.
                if (this.viewCustomerCommand == null)
                {
                    this.viewCustomerCommand = new DelegateCommand<InvoiceListItem>(
                        this.ViewCustomer,
                        this.CanViewCustomer);
                }
                return this.viewCustomerCommand;
            }
        }


        private void ViewCustomer(InvoiceListItem item)
        {
            if (item == null) return;

            var query = new UriQuery()
                { 
                    { "id", item.CustomerId.Value.ToString() }
                };
            this.NavigationService.RequestNavigateAction(typeof(CustomerV), query);
        }

        private bool CanViewCustomer(InvoiceListItem item)
        {
            // Enables the command only for an item that has a customer, which ViewCustomer needs
            // for CustomerId.Value.
            return item != null && item.CustomerId.HasValue;
        }

        public ICommand ViewDocumentCommand
        {
            get
            {
                if (this.viewDocumentCommand == null)
                {
                    this.viewDocumentCommand = new DelegateCommand<InvoiceListItemDetail>(
                        this.ViewDocument);
                }
                return this.viewDocumentCommand;
            }
        }

        private void ViewDocument(InvoiceListItemDetail item)
        {
            if (item == null) return;

            Type targetView = null;
            Type actionView = null;

            // Picks the view from the detail's type text. "Credit Note" and "Credit Note (Sales
            // Return)" share CreditNoteV, while sales protection has its own view but shares the
            // credit note actions. Any other text leaves both views null.
            switch (item.DetailDocumentType)
            {
                case "Quotation":
                    targetView = typeof(QuotationV);
                    actionView = typeof(QuotationActionV);
                    break;
                case "Credit Note":
                    targetView = typeof(CreditNoteV);
                    actionView = typeof(CreditNoteActionV);
                    break;
                case "Credit Note (Sales Protection)":
                    targetView = typeof(SalesProtectionV);
                    actionView = typeof(CreditNoteActionV);
                    break;
                case "Credit Note (Sales Return)":
                    targetView = typeof(CreditNoteV);
                    actionView = typeof(CreditNoteActionV);
                    break;
                case "Delivery Note":
                    targetView = typeof(DeliveryNoteV);
                    actionView = typeof(DeliveryNoteActionV);
                    break;
                default:
                    break;
            }

            // The id is the linked document's own id, not the invoice's.
            var query = new UriQuery()
                { 
                    { "id", item.Id.ToString() }
                };
            this.NavigationService.RequestNavigateAction(targetView, query);
            // The action menu is only requested when the document type matched a case.
            if (actionView != null)
            {
                this.NavigationService.RequestContextualMenu(actionView, query);
            }

        }
    }
}
