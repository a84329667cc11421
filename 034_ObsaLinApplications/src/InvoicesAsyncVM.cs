/*
 * Lists invoices loaded asynchronously, starting with only draft and open ones. The user picks a
 * search field from QueryActions. Picking "Invoice Date" swaps free text for a date range, and
 * Refresh writes that range into QueryText before the base refresh runs. When an invoice is
 * selected in View mode, an action menu for it is requested, and it is removed when navigating
 * away. A command opens the selected invoice's customer.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class InvoicesAsyncVM : GrasslandAsyncCollectionVM<Invoice>
    {
        DelegateCommand<Invoice> viewCustomerCommand;
        public InvoicesAsyncVM(IEventAggregator eventService) : base(eventService)
        {
            this.DateTimeFilter = new DateTimeFilterVM();
            // The initial query limits the list to invoices whose status is Draft or Open.
            query = ObsaLin.Common.DocumentStatusQuery.Generate(InvoiceStatus.Draft, InvoiceStatus.Open);

            // Each tuple pairs a query template with its display label; {0} takes the search text.
            // SelectedQuery and Refresh both compare against the "Invoice Date" label, so renaming
            // it means changing all three places.
            this.QueryActions = new List<Tuple<string, string>>()
            {
                new Tuple<string,string>("it.Document.Serial = CAST('{0}' AS System.Int32)", "Invoice No"),
                new Tuple<string, string>("it.CustomerName LIKE '%{0}%'", "Customer"),
                new Tuple<string, string>("it.Document.Date {0}", "Invoice Date")
            };
        }

        public override Type ItemEditView
        {
            get { return typeof(InvoiceNewV); }
        }

        public override Type ItemNewView
        {
            get { return typeof(InvoiceNewV); }
        }

        public override Type ItemDetailView
        {
            get { return typeof(InvoiceV); }
        }

        protected override void SelectItem(Invoice item)
        {
            base.SelectItem(item);
            // The action menu only appears in View mode, and it receives the invoice Id under the
            // edit activity key.
            if (item != null && this.Mode == DisplayMode.View)
            {
                Microsoft.Practices.Prism.UriQuery q = new Microsoft.Practices.Prism.UriQuery();
                q.Add(GrasslandEditVM<Invoice>.QueryActivityKey, item.Id.ToString());
                this.NavigationService.RequestContextualMenu(typeof(InvoiceActionV), q);
            }
        }

        public override void OnNavigatedFrom(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // The menu is removed here so invoice actions do not stay visible after leaving this
            // list.
            this.NavigationService.RemoveContextualMenu(typeof(InvoiceActionV));
        }

        public override string SelectedQuery
        {
            get
            {
                return base.SelectedQuery;
            }
            set
            {
                base.SelectedQuery = value;
                if (value == "Invoice Date")
                {
                    // "Date" is only a placeholder; Refresh replaces it with the actual range.
                    this.QueryText = "Date";
                    this.ShowDateRangeFilter = true;
                    
                }
                else
                {
                    this.QueryText = string.Empty;
                    this.ShowDateRangeFilter = false;
                }
            }
        }

        public DateTimeFilterVM DateTimeFilter
        {
            get;
            set;
        }

        bool showDateRangeFilter;
        public bool ShowDateRangeFilter
        {
            get { return showDateRangeFilter; }
            set { showDateRangeFilter = value; RaisePropertyChanged(() => ShowDateRangeFilter); }
        }

        public override void Refresh()
        {
            if(this.SelectedQuery == "Invoice Date")
            {
                // Both bounds are formatted to the minute, so seconds are dropped. The BETWEEN
                // clause completes the "it.Document.Date {0}" template.
                this.QueryText = string.Format("BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}'", this.DateTimeFilter.FromDate, this.DateTimeFilter.ToDate);
            }
            base.Refresh();
        }

        public ICommand ViewCustomerCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                return viewCustomerCommand ?? (viewCustomerCommand = new DelegateCommand<Invoice>(ViewCustomer, CanViewCustomer));
            }
        }

        private void ViewCustomer(Invoice item)
        {
            if (item == null) return;
            Microsoft.Practices.Prism.UriQuery q = new Microsoft.Practices.Prism.UriQuery();
            // Value is read without a check here, relying on CanViewCustomer to keep the command
            // disabled when CustomerId is empty.
            q.Add(GrasslandEditVM<Customer>.QueryActivityKey, item.CustomerId.Value.ToString());
       
            this.NavigationService.RequestNavigateAction(typeof(CustomerV), q);
        }

        private bool CanViewCustomer(Invoice item)
        {
            // A null item or an invoice without a customer disables the command.
            return item != null ? item.CustomerId.HasValue : false;
        }
    }
}
