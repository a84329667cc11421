/*
 * Models an invoice document: customer, billing and payment-term details, a currency, and
 * collections of lines, receipts, credit notes, delivery notes, payments and sales orders.
 * Handlers on the InvoiceLines and SalesOrders collections report each newly added unsaved item
 * and each removed item to the inherited EntityHandler. Tracking therefore depends on the
 * constructor creating and subscribing those collections. The Status setter keeps the document's
 * type name matched to whether the invoice recurs. Computed members build display text from
 * payment terms, a tax summary kept in the dynamic property bag, and joined sales-order fields.
 */
namespace Grassland.Enterprise.Domain
{
    using Grassland.Enterprise.Domain.DTO;
    using Grassland.Foundation;
    using Grassland.Declarative;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using System.Runtime.Serialization;
    using DataType = System.ComponentModel.DataAnnotations.DataType;
    using Grassland.Domain;


    [Document(ShortName = "INV", Color = "Blue")]
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [KnownType(typeof (InvoiceLine))]
    [KnownType(typeof (ReceiptLine))]
    [KnownType(typeof (CreditNote))]
    [KnownType(typeof (DeliveryNote))]
    [KnownType(typeof (SalesOrder))]
    public class Invoice : GrasslandDocumentable, IEmailSupport, IWithStoreSelect,INotifyPropertyChangedAmendment
    {

        [Display(Name = "Order No.")]
        [DataMember]
        public string OrderNo { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        [DataType(DataType.MultilineText)]
        [DataMember]
        public string BillTo { get; set; }

        [DataType(DataType.MultilineText)]
        [DataMember]
        public string ShipTo { get; set; }

        [Display(Name = "Contact Person")]
        [DataMember]
        public string CustomerContactPerson { get; set; }

        [DisplayLink(LinkDisplayBinding = "CustomerName")]
        [DataMember]
        public int? CustomerId { get; set; }

        [DataMember]
        public virtual Customer Customer { get; set; }

        [Display(Name = "Fax")]
        [DataMember]
        public string CustomerFax { get; set; }

        [Display(Name = "Phone")]
        [DataMember]
        public string CustomerPhone { get; set; }

        [Display(Name = "Email")]
        [DataType(DataType.EmailAddress)]
        [DataMember]
        public string CustomerEmail { get; set; }

        [Display(Name = "Terms")]
        [DataMember]
        public string InvoiceTerms { get; set; }

        [DataMember]
        public int? InvoiceTermsParameter { get; set; }
        
        [DataMember]
        public int? QuotationId { get; set; }

        [DataMember]
        public Quotation Quotation { get; set; }

        [DataMember]
        public string QuotationName { get; set; }

        /// <summary>
        /// Stays null until the constructor assigns a collection through the property setter, which
        /// also subscribes the change handler.
        /// </summary>
        private TrackableCollection<InvoiceLine> invoiceLines = null;
        [DataMember]
        public virtual TrackableCollection<InvoiceLine> InvoiceLines
        {
            get { return invoiceLines; }
            set
            {
                // Detaching from the outgoing collection first means changes made to it after it
                // is replaced are no longer recorded against this invoice; a null value is
                // accepted and simply leaves nothing subscribed.
                if (invoiceLines != null)
                {
                    invoiceLines.CollectionChanged -= InvoiceLines_CollectionChanged;
                }

                invoiceLines = value;

                if (invoiceLines != null)
                {
                    invoiceLines.CollectionChanged += InvoiceLines_CollectionChanged;
                }
                OnPropertyChanged("InvoiceLines");
            }
        }

        public Invoice()
        {
            this.InvoiceLines = new TrackableCollection<InvoiceLine>();
            this.ReceiptLines = new TrackableCollection<ReceiptLine>();
            this.CreditNotes = new TrackableCollection<CreditNote>();
            this.DeliveryNotes = new TrackableCollection<DeliveryNote>();
            this.SalesPayments = new TrackableCollection<RetailReceipt>();
            this.SalesOrders = new TrackableCollection<SalesOrder>();
            // AddMonths clamps to the last day of a shorter month, so the default due date never
            // overflows into the following month.
            this.DueOnDate = DateTime.Today.AddMonths(1);
            this.Currency = new GrasslandCurrency();
            // The setter above already subscribed this handler, so it is removed first to keep
            // a single subscription and run once for each line change.
            this.InvoiceLines.CollectionChanged -= InvoiceLines_CollectionChanged;
            this.InvoiceLines.CollectionChanged += InvoiceLines_CollectionChanged;
            // The SalesOrders auto-property has no setter logic to move this subscription, so only
            // changes to the collection created here are recorded.
            this.SalesOrders.CollectionChanged += SalesOrders_CollectionChanged;
        }

        void SalesOrders_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled; Replace, Move and Reset actions record nothing.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Only items with Id 0 are recorded as additions; adding orders with Ids 0 and
                    // 7 records just the first, while every removed order is recorded regardless
                    // of Id.
                    e.NewItems.OfType<SalesOrder>().Where(x => x.Id == 0).ToList().ForEach(x => this.EntityHandler.RecordAdditionToCollectionProperties("SalesOrders", x));
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    e.OldItems.OfType<SalesOrder>().ToList().ForEach(x => this.EntityHandler.RecordRemovalFromCollectionProperties("SalesOrders", x));
                    break;
            }
        }

        void InvoiceLines_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Mirrors the sales-order handler: of added lines with Ids 0 and 12, only the
                    // Id 0 line is recorded as an addition, and every removed line is recorded as
                    // a removal.
                    e.NewItems.OfType<InvoiceLine>().Where(x => x.Id == 0).ToList().ForEach(x => this.EntityHandler.RecordAdditionToCollectionProperties("InvoiceLines", x));
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    e.OldItems.OfType<InvoiceLine>().ToList().ForEach(x => this.EntityHandler.RecordRemovalFromCollectionProperties("InvoiceLines", x));
                    break;
            }
        }

        private InvoiceStatus status;
        [DataMember]
        public InvoiceStatus Status
        {
            get { return status; }
            set
            {
                // The value is stored before the early return, so Status changes even when the
                // document type name is left untouched.
                status = value;
                // An empty type name is left empty; otherwise the name is switched between the
                // recurring and ordinary invoice types on every assignment.
                if (this.Document.DocumentTypeName == string.Empty) { return; }
                if (status == InvoiceStatus.Recurring)
                {
                    this.Document.DocumentTypeName = "RecurringInvoice";
                }
                else
                {
                    this.Document.DocumentTypeName =  "Invoice";
                }
            }
        }

        [DataMember]
        public InvoicePaymentTerm PaymentTerm { get; set; }

        [DataMember]
        public DateTime? DueOnDate { get; set; }

        [DataMember]
        public string OtherPaymentTerm { get; set; }

        [DataMember]
        public GrasslandCurrency Currency { get; set; }

        /// <summary>
        /// Read-only alias of CustomerEmail, so setting CustomerEmail is the only way to change
        /// this address.
        /// </summary>
        public string SendingEmail
        {
            get { return this.CustomerEmail; }
        }

        public string InvoiceTermString
        {
            get
            {
                switch (this.PaymentTerm)
                {
                    case InvoicePaymentTerm.COD:
                        return DisplayNameHelper.GetDisplayName(InvoicePaymentTerm.COD);
                        
                    case InvoicePaymentTerm.Payment:
                        // A null InvoiceTermsParameter converts to an empty string, giving "
                        // Days"; a parameter of 30 gives "30 Days".
                        return this.InvoiceTermsParameter.ToString() + " Days";

                    case InvoicePaymentTerm.DueOn:
                        // Uses the current culture's short date pattern; a missing DueOnDate
                        // yields just "Due on ".
                        return "Due on " + (this.DueOnDate.HasValue ? this.DueOnDate.Value.ToString("d") : string.Empty);

                    case InvoicePaymentTerm.Others:
                        // Returned as stored, so this case can yield null rather than an empty
                        // string.
                        return this.OtherPaymentTerm;
                }
                // Reached for any PaymentTerm value not listed above.
                return string.Empty;
            }
        }

        [DataMember]
        public virtual TrackableCollection<ReceiptLine> ReceiptLines { get; set; }

        [DataMember]
        public virtual TrackableCollection<CreditNote> CreditNotes { get; set; }

        [DataMember]
        public virtual TrackableCollection<DeliveryNote> DeliveryNotes { get; set; }

        [DataMember]
        public virtual TrackableCollection<RetailReceipt> SalesPayments { get; set; }

        [DataMember]
        public virtual TrackableCollection<SalesOrder> SalesOrders { get; set; }

        [DataMember]
        public int? TaxTableUsedId { get; set; }

        [DataMember]
        public TaxTable TaxTableUsed { get; set; }

        /// <summary>
        /// Held only in the Dynamic property bag under the key "Summary"; it is neither mapped to a
        /// column nor serialized through this member, and reads return null until a value has been
        /// set.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public List<TaxChargeItem> Summary
        {
            get
            {
                if (this.Dynamic.ContainsProperty("Summary"))
                {
                    return this.Dynamic.GetProperty<List<TaxChargeItem>>("Summary");
                }
                return null;
            }
            set
            {
                this.Dynamic.SetProperty("Summary", value);
                OnPropertyChanged("Summary");
            }
        }

        [DataMember]
        public int? SalesPersonId { get; set; }

        [DataMember]
        public string SalesPersonName { get; set; }

        [Display(Name = "Store")]       
        [DataMember]
        [UIHint("Selection", "Name", "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "Select Store")]
        public int? StoreId { get; set; }

        [DataMember]
        public Store Store { get; set; }

        [DataMember]
        public int? BranchId { get; set; }

        [DataMember]
        public virtual CompanyBranch Branch { get; set; }

        public override string ToString()
        {
            if(this.Document != null && this.Currency != null)
            {
                // Formats as document id, total in the current culture's currency format with two
                // decimals, and the status name, for example "A1: 150.00 in local currency
                // (Recurring)".
                return string.Format("{0}: {1:c2} ({2})", this.Document.DocumentId, this.Currency.Total, this.Status);
            }
            return base.ToString();
        }

        [DataMember]
        public override string CustomTextField2
        {
            get
            {
                if (SalesOrders != null)
                {
                    // Joins the document ids of the linked sales orders, skipping null or empty
                    // ids; ids "S1", "" and "S3" give "S1, S3". The setter stores into the base
                    // property, but this getter never reads it back.
                    return string.Join(", ", SalesOrders.Select(x=>x.DocumentId).Where(x=> !string.IsNullOrEmpty(x)).ToArray());
                }
                return string.Empty;
            }
            set { base.CustomTextField2 = value; }
        }

        [DataMember]
        public override string CustomTextField3
        {
            get
            {
                if (SalesOrders != null)
                {
                    // Same pattern as CustomTextField2, using each order's OrderNo and skipping
                    // null or empty values.
                    return string.Join(", ", SalesOrders.Select(x => x.OrderNo).Where(x => !string.IsNullOrEmpty(x)).ToArray());
                }
                return string.Empty;
            }
            set { base.CustomTextField3 = value; }
        }

        [DataMember]
        public override string CustomTextField4
        {
            get
            {
                if (SalesOrders != null)
                {
                    // Unlike the two fields above, nothing is filtered, so every order contributes
                    // a date; the month abbreviation follows the current culture.
                    return string.Join(", ", SalesOrders.Select(x => x.Date.ToString("dd-MMM-yyyy")).ToArray());
                }
                return string.Empty;
            }
            set { base.CustomTextField4 = value; }
        }

        /// <summary>
        /// Explicit implementation, reachable only through an INotifyPropertyChangedAmendment
        /// reference; it forwards the given arguments unchanged to NotifyHelper.RaiseArgEvent with
        /// this invoice as the source.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }

    
}
