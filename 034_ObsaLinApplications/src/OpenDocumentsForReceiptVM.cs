/*
 * Lists invoices and credit notes as DocumentListItem rows, filtered by whatever query navigation
 * passes in. Its list reloads whenever a RefreshEvent for Invoice or CreditNote is published. View
 * opens the matching document screen based on the item's DocumentType string. ViewCustomerCommand
 * opens the customer of a row, and only for rows that have a CustomerId. Updating is switched off
 * through CanUpdate.
 */
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Linq.Expressions;

using System.Windows;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class OpenDocumentsForReceiptVM : GrasslandCollectionVM<DocumentListItem>
    {
        DelegateCommand<DocumentListItem> viewCustomerCommand;

        public OpenDocumentsForReceiptVM(IEventAggregator eventService)
            : base(eventService)
        {
            // The item in either event is ignored. Any refresh of an Invoice or CreditNote reloads
            // the whole list.
            eventService.GetEvent<RefreshEvent<Invoice>>().Subscribe(this.InvoiceListRefresh);
            eventService.GetEvent<RefreshEvent<CreditNote>>().Subscribe(this.CreditNoteListRefresh);
        }

        private void InvoiceListRefresh(Invoice item)
        {
            this.Refresh();
        }

        private void CreditNoteListRefresh(CreditNote item)
        {
            this.Refresh();
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // The whole navigation parameter set, turned into its string form, becomes the list
            // query before the reload.
            this.query = navigationContext.Parameters.ToString();
            this.Refresh();
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            // Releases navigation data once the screen is left, so it does not carry over to the
            // next navigation.
            NavigationService.ReleaseNavigateData();
        }

        public ICommand ViewCustomerCommand
        {
            get
            {
                if (viewCustomerCommand == null)
                {
                    // Created once, on first read, and then reused for every later binding.
                    viewCustomerCommand = new DelegateCommand<DocumentListItem>(ViewCustomer, CanViewCustomer);
                }
                return viewCustomerCommand;
            }
        }

        void ViewCustomer(DocumentListItem item)
        {
            if (item == null)
                return;

            UriQuery query = new UriQuery();
            // Reads CustomerId.Value without a check, so this relies on CanViewCustomer having
            // kept rows without a customer from executing.
            query.Add("id", item.CustomerId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerV), query);
        }

        bool CanViewCustomer(DocumentListItem item)
        {
            if (item != null)
                return item.CustomerId.HasValue;

            return false;
        }

        protected override void View(DocumentListItem item)
        {
            if (item == null)
            {
                return;
            }

            UriQuery query = new UriQuery();
            query.Add("id", item.Id.ToString());
            // Exact, case-sensitive match on the type name. Any other value, such as "invoice",
            // navigates nowhere.
            switch (item.DocumentType)
            {
                case "Invoice":
                    NavigationService.RequestNavigateAction(typeof(InvoiceV), query);
                    break;
                case "CreditNote":
                    NavigationService.RequestNavigateAction(typeof(CreditNoteV), query);
                    break;
                default:
                    break;
            }


        }

        /// <summary>
        /// Always false, so this list never offers an update action.
        /// </summary>
        public override bool CanUpdate
        {
            get
            {
                return false;
            }
        }

    }
}
