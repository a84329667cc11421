/*
 * Lists credit notes for browsing and passes every open, edit and jump request to the base class's
 * navigation service as a target view type plus an "id" query. The constructor sets four filter
 * functions, each paired with a caption, along with a status query and an include list. Selecting
 * a note in View mode shows a contextual action menu, which is removed when navigating away. Sales
 * returns open the credit note views, while any other type opens SalesProtectionV. Two commands
 * jump to the note's invoice or customer.
 */
using System;
using System.Collections.Generic;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;

namespace ObsaLin.Applications
{
    /// <summary>
    /// The view model of the credit note list
    /// </summary>
    public class CreditNotesVM : GrasslandCollectionVM<CreditNote>
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventService"></param>
        public CreditNotesVM(IEventAggregator eventService)
            : base(eventService)
        {
            // Initializations
            this.FilterActions = new List<Tuple<Func<CreditNote, string, bool>, string>>
            {
                new Tuple<Func<CreditNote, string, bool>, string>((x, y) => 
                {
                    // An empty filter text matches every credit note.
                    if (string.IsNullOrEmpty(y)) 
                        return true;
                    int serial = 0;
                    // A failed parse leaves serial at 0, so text like "abc" matches only notes
                    // whose serial is 0.
                    int.TryParse(y, out serial);
                    return x.Document.Serial == serial;
                }, "Credit Note No"),
                new Tuple<Func<CreditNote, string, bool>, string>((x, y) => 
                {
                    if (string.IsNullOrEmpty(y)) 
                        return true;
                    int serial = 0;
                    int.TryParse(y, out serial);
                    // Compares against the linked invoice's serial, so this filter reads
                    // x.Invoice.Document for each note.
                    return x.Invoice.Document.Serial == serial;
                }, "Invoice No"),
                new Tuple<Func<CreditNote, string, bool>, string>((x, y) => {return FilterHelper.TextFilter(x.CustomerName, y, true);}, "Customer"),
                new Tuple<Func<CreditNote, string, bool>, string>((x, y) => {return FilterHelper.TextFilter(x.ReferenceNumber, y, true);}, "Reference Number")
            };
            // The status query is built by GenerateNot from the Draft and Canceled statuses.
            this.query = DocumentStatusQuery.GenerateNot(CreditNoteStatus.Draft, CreditNoteStatus.Canceled, CreditNoteStatus.Canceled);
            // Names the Invoice relation, which the invoice-number filter and ViewInvoice rely on.
            this.includes = new string[] { "Invoice" };
        }

        /// <summary>
        /// Editing and creating both use CreditNoteNewV, but View overrides this choice for
        /// non-sales-return notes.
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
            get
            {
                return typeof(CreditNoteNewV);
            }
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
            // The action menu appears only when a note is selected and the list is in View mode,
            // and it is keyed by that note's id.
            if (item != null && Mode == DisplayMode.View)
            {
                // When in normal mode, needs to show the action view,
                var query = new UriQuery();
                query.Add("id", item.Id.ToString());
                this.NavigationService.RequestContextualMenu(typeof(CreditNoteActionV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removing the action menu here keeps it from staying visible after the list is left.
            this.NavigationService.RemoveContextualMenu(typeof(CreditNoteActionV));
        }

        DelegateCommand<CreditNote> viewInvoiceCommand;

        public System.Windows.Input.ICommand ViewInvoiceCommand 
        {
            get
            {
                // The command is created on first access and then reused.
                return viewInvoiceCommand ?? (viewInvoiceCommand = new DelegateCommand<CreditNote>(ViewInvoice));
            }
        }

        void ViewInvoice(CreditNote item)
        {
            var query = new UriQuery();
            // Navigates by InvoiceId instead of through the Invoice object.
            query.Add("id", item.InvoiceId.ToString());
            base.NavigationService.RequestNavigateAction(typeof(InvoiceV), query);
        }

        DelegateCommand<CreditNote> viewCustomerCommand;

        public System.Windows.Input.ICommand ViewCustomerCommand 
        {
            get
            {
                // CanViewCustomer disables the command for a null note or a note without a
                // customer id.
                return viewCustomerCommand ?? (viewCustomerCommand = new DelegateCommand<CreditNote>(ViewCustomer, CanViewCustomer));
            }
        }

        void ViewCustomer(CreditNote item)
        {
            if (item == null)
                return;
            var query = new UriQuery();
            // Reading .Value relies on CanViewCustomer having reported that CustomerId has a
            // value.
            query.Add("id", item.CustomerId.Value.ToString());
            base.NavigationService.RequestNavigateAction(typeof(CustomerV), query);
        }

        bool CanViewCustomer(CreditNote item)
        {
            if (item == null)
                return false;
            return item.CustomerId.HasValue;
        }

        protected override void View(CreditNote item)
        {
            if (item == null)
                return;
            UriQuery query = new UriQuery();
            query.Add("id", item.Id.ToString());
            // Only SalesReturn notes use ItemDetailView, and every other type goes to
            // SalesProtectionV with the same id.
            if (item.Type == CreditNoteType.SalesReturn)
                this.NavigationService.RequestNavigateAction(this.ItemDetailView, query);
            else
                this.NavigationService.RequestNavigateAction(typeof(SalesProtectionV), query);
        }

        protected override void Edit(CreditNote item)
        {
            UriQuery query = new UriQuery();
            query.Add("id", item.Id.ToString());
            // Uses the same routing by type as View, so notes that are not sales returns are also
            // edited in SalesProtectionV.
            if (item.Type == CreditNoteType.SalesReturn)
                this.NavigationService.RequestNavigateAction(this.ItemEditView, query);
            else
                this.NavigationService.RequestNavigateAction(typeof(SalesProtectionV), query);
        }
    }
}
