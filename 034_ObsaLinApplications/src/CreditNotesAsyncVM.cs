/*
 * Lists credit notes in the approved, closed or received states through the asynchronous
 * collection base class, with search templates for a few fields and the related invoice loaded.
 * Selecting a note in view mode shows a contextual action menu for it, which is removed on
 * navigating away. Commands open a note's invoice or its invoice's customer. Viewing and editing
 * route sales returns to the credit note views and other note types to the sales protection view.
 * Each navigation passes the target record's id as the "id" query parameter.
 */
#region Using Directives

using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Grassland.Infrastructure.Navigation;
using Grassland.Applications;

#endregion

namespace ObsaLin.Applications
{
    public class CreditNotesAsyncVM : GrasslandAsyncCollectionVM<CreditNote>
    {
        public CreditNotesAsyncVM(IEventAggregator eventService)
            : base(eventService)
        {
            // Only notes in these three statuses are listed.
            query = DocumentStatusQuery.Generate(
                   CreditNoteStatus.Approved,
                   CreditNoteStatus.Closed,
                   CreditNoteStatus.Received);

            // Each tuple pairs a query template, whose {0} placeholder takes the search text, with
            // its display label; the credit note number is cast and compared as an integer, while
            // the other fields match substrings with LIKE.
            QueryActions = new List<Tuple<string, string>>
            {
                new Tuple<string, string>(
                                     @"it.Document.Serial = CAST('{0}' AS System.Int32)", "Credit Note No"), 
                new Tuple<string, string>(
                                     @"it.InvoiceDocumentId LIKE '%{0}%'", "Invoice No"), 
                new Tuple<string, string>(
                                     @"it.CustomerName LIKE '%{0}%'", "Customer"),  
                new Tuple<string, string>(
                                     @"it.ReferenceNumber LIKE '%{0}%'", "ReferenceNumber"), 
            };

            // Loads each note's Invoice with it; CanViewCustomer and ViewCustomer read
            // item.Invoice to find the customer.
            includes = new[] { "Invoice" };
        }

        #region GrasslandAsyncCollectionVM

        /// <summary>
        /// Editing and creating share the same view type.
        /// </summary>
        public override Type ItemEditView
        {
            get
            {
                return typeof(CreditNoteNewV);
            }
        }

        public override Type ItemNewView
        {
            get { return typeof(CreditNoteNewV); }
        }

        public override Type ItemDetailView
        {
            get
            {
                return typeof(CreditNoteV);
            }
        }

        protected override void SelectItem(CreditNote item)
        {
            base.SelectItem(item);

            // The menu appears only for a non-null selection in View mode and receives the note's
            // id.
            if (item != null && Mode == DisplayMode.View)
            {
                var param = new UriQuery();
                param.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(CreditNoteActionV), param);
            }
        }

        public override void OnNavigatedFrom(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            // Drops the menu added in SelectItem once this list is left.
            NavigationService.RemoveContextualMenu(typeof(CreditNoteActionV));
        }

        DelegateCommand<CreditNote> viewInvoiceCommand;
        public ICommand ViewInvoiceCommand
        {
            get
            {
                // Created on first access and cached, so bindings always get the same command
                // instance.
                return viewInvoiceCommand ??
                    (viewInvoiceCommand = new DelegateCommand<CreditNote>(ViewInvoice));
            }
        }

        private void ViewInvoice(CreditNote item)
        {
            if (item == null) return;

            UriQuery param = new UriQuery();
            param.Add("id", item.InvoiceId.ToString());
            NavigationService.RequestNavigateAction(typeof(InvoiceV), param);
        }

        DelegateCommand<CreditNote> viewCustomerCommand;
        public ICommand ViewCustomerCommand
        {
            get
            {
                // CanViewCustomer decides whether the command can run for the bound note.
                return viewCustomerCommand ??
                    (viewCustomerCommand = new DelegateCommand<CreditNote>(
                                                                   ViewCustomer, CanViewCustomer));
            }
        }

        private void ViewCustomer(CreditNote item)
        {
            if (item == null || item.Invoice == null) return;

            UriQuery param = new UriQuery();
            // CustomerId.Value needs a value; CanViewCustomer checks HasValue first.
            param.Add("id", item.Invoice.CustomerId.Value.ToString());
            NavigationService.RequestNavigateAction(typeof(CustomerV), param);
        }

        private bool CanViewCustomer(CreditNote item)
        {
            // True only when the note, its invoice and the invoice's customer id are all present.
            if (item != null && item.Invoice != null) return item.Invoice.CustomerId.HasValue;

            return false;
        }

        protected override void View(CreditNote item)
        {
            if (item == null) return;

            UriQuery param = new UriQuery();
            param.Add("id", item.Id.ToString());

            // For example, a SalesReturn note opens CreditNoteV, and any other type opens
            // SalesProtectionV with the same id.
            if (item.Type == CreditNoteType.SalesReturn)
            {
                NavigationService.RequestNavigateAction(ItemDetailView, param);
            }
            else
            {
                NavigationService.RequestNavigateAction(typeof(SalesProtectionV), param);
            }
        }

        protected override void Edit(CreditNote item)
        {
            UriQuery param = new UriQuery();
            param.Add("id", item.Id.ToString());

            // Uses the same type split as View, but sales returns open the edit view.
            if (item.Type == CreditNoteType.SalesReturn)
            {
                NavigationService.RequestNavigateAction(ItemEditView, param);
            }
            else
            {
                NavigationService.RequestNavigateAction(typeof(SalesProtectionV), param);
            }
        }

        #endregion
    }
}
