/*
 * Models a debit note document: customer, invoice, branch, store, tax table and sales person
 * references, contact and billing text, a status, a currency total and its lines. Every property
 * with a backing field reports each assignment, with old and new values, through
 * NotificationAmender<DebitNote>. The computed tax Summary is kept in the entity's Dynamic
 * property bag instead. The constructor seeds Currency and DebitNoteLines, which ToString and
 * CurrencySymbol read.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using System.Collections.Generic;
namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// KnownType registers DebitNoteLine so DataContractSerializer can resolve line objects reached
    /// through DebitNoteLines; DebitNoteLine declares DebitNote the same way for its back
    /// reference.
    /// </summary>
    [DataContract]
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    [KnownType ( typeof ( DebitNoteLine ) )]
    public class DebitNote
        : GrasslandDocumentable
        , IEmailSupport
    {
        /// <summary>
        /// Every property here follows one pattern: the getter returns the backing field, and the
        /// setter reads the current value as old, writes the field, then passes the name, old
        /// value, new value and a fresh read of the property to
        /// NotificationAmender&lt;DebitNote&gt;.OnPropertyChanged, a call made even when the value
        /// is unchanged. Ids and their objects (CustomerId/Customer, InvoiceId/Invoice,
        /// BranchId/Branch, TaxTableUsedId/TaxTableUsed) are separate properties, and setting one
        /// does not touch the other here. CustomerName and BillTo carry [Required]; ReceiptLines is
        /// not created by the constructor and stays null until assigned.
        /// </summary>
        TrackableCollection<DebitNoteLine> debitNoteLines; [DataMember]public TrackableCollection<DebitNoteLine> DebitNoteLines { get { return debitNoteLines; } set { var old = DebitNoteLines; debitNoteLines = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "DebitNoteLines", old, value , DebitNoteLines );  } } TrackableCollection<ReceiptLine> receiptLines; [DataMember]public TrackableCollection<ReceiptLine> ReceiptLines { get { return receiptLines; } set { var old = ReceiptLines; receiptLines = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "ReceiptLines", old, value , ReceiptLines );  } } int? customerId; [DataMember]public int? CustomerId { get { return customerId; } set { var old = CustomerId; customerId = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "CustomerId", old, value , CustomerId );  } } Customer customer; [DataMember]public Customer Customer { get { return customer; } set { var old = Customer; customer = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "Customer", old, value , Customer );  } } string customerName; [Required][DataMember]public string CustomerName { get { return customerName; } set { var old = CustomerName; customerName = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "CustomerName", old, value , CustomerName );  } } int? invoiceId; [DataMember]public int? InvoiceId { get { return invoiceId; } set { var old = InvoiceId; invoiceId = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "InvoiceId", old, value , InvoiceId );  } } Invoice invoice; [DataMember]public Invoice Invoice { get { return invoice; } set { var old = Invoice; invoice = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "Invoice", old, value , Invoice );  } } string referenceNumber; [DataMember]public string ReferenceNumber { get { return referenceNumber; } set { var old = ReferenceNumber; referenceNumber = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "ReferenceNumber", old, value , ReferenceNumber );  } } string customerContact; [Display(Name = "Contact")][DataMember]public string CustomerContact { get { return customerContact; } set { var old = CustomerContact; customerContact = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "CustomerContact", old, value , CustomerContact );  } } string customerFax; [Display(Name = "Fax")][DataMember]public string CustomerFax { get { return customerFax; } set { var old = CustomerFax; customerFax = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "CustomerFax", old, value , CustomerFax );  } } string customerPhone; [Display(Name = "Phone")][DataMember]public string CustomerPhone { get { return customerPhone; } set { var old = CustomerPhone; customerPhone = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "CustomerPhone", old, value , CustomerPhone );  } } string customerEmail; [Display(Name = "Email")][DataType(DataType.EmailAddress)][DataMember]public string CustomerEmail { get { return customerEmail; } set { var old = CustomerEmail; customerEmail = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "CustomerEmail", old, value , CustomerEmail );  } } string billTo; [Required][DataType(DataType.MultilineText)][DataMember]public string BillTo { get { return billTo; } set { var old = BillTo; billTo = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "BillTo", old, value , BillTo );  } } string invoiceDocumentId; [Display(Name = "Invoice")][DataMember]public string InvoiceDocumentId { get { return invoiceDocumentId; } set { var old = InvoiceDocumentId; invoiceDocumentId = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "InvoiceDocumentId", old, value , InvoiceDocumentId );  } } GrasslandCurrency currency; [DataMember]public GrasslandCurrency Currency { get { return currency; } set { var old = Currency; currency = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "Currency", old, value , Currency );  } } string customerContactPerson; [Display(Name = "Contact Person")][DataMember]public string CustomerContactPerson { get { return customerContactPerson; } set { var old = CustomerContactPerson; customerContactPerson = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "CustomerContactPerson", old, value , CustomerContactPerson );  } }  int? branchId; [DataMember]public int? BranchId { get { return branchId; } set { var old = BranchId; branchId = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "BranchId", old, value , BranchId );  } } CompanyBranch branch; [DataMember]public virtual CompanyBranch Branch { get { return branch; } set { var old = Branch; branch = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "Branch", old, value , Branch );  } } DebitNoteStatus status; [DataMember]public DebitNoteStatus Status { get { return status; } set { var old = Status; status = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "Status", old, value , Status );  } } int? salesPersonId; [DataMember]public int? SalesPersonId { get { return salesPersonId; } set { var old = SalesPersonId; salesPersonId = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "SalesPersonId", old, value , SalesPersonId );  } } string salesPersonName; [DataMember]public string SalesPersonName { get { return salesPersonName; } set { var old = SalesPersonName; salesPersonName = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "SalesPersonName", old, value , SalesPersonName );  } } int? taxTableUsedId; [DataMember]public int? TaxTableUsedId { get { return taxTableUsedId; } set { var old = TaxTableUsedId; taxTableUsedId = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "TaxTableUsedId", old, value , TaxTableUsedId );  } } TaxTable taxTableUsed; [DataMember]public TaxTable TaxTableUsed { get { return taxTableUsed; } set { var old = TaxTableUsed; taxTableUsed = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "TaxTableUsed", old, value , TaxTableUsed );  } }
        /// <summary>
        /// StoreId's UIHint describes a selection list over Store, keyed by Id and showing Name,
        /// under the header Select Store. ToString gives DocumentId, Currency.Total in the current
        /// culture's currency format with two decimals, then Status; for example, DocumentId X and
        /// a Total of 1250 under en-US give "X: $1,250.00 (Status)". If Document or Currency is
        /// null, it falls back to the base ToString.
        /// </summary>
        int? storeId; [UIHint("Selection", "Name", "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "Select Store")]
 [Display(Name = "Store")]
  [DataMember]public int? StoreId { get { return storeId; } set { var old = StoreId; storeId = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "StoreId", old, value , StoreId );  } } Store store; [DataMember]public Store Store { get { return store; } set { var old = Store; store = value; NotificationAmender < DebitNote > .OnPropertyChanged ( this , "Store", old, value , Store );  } } public override string ToString ( ) { if ( Document != null && Currency != null ) return string.Format ( "{0}: {1:c2} ({2})" , Document . DocumentId , Currency . Total , Status ); return base . ToString ( ); }        public DebitNote ( )
        {
            // Seeding Currency lets ToString's formatting branch and CurrencySymbol work on a new
            // instance; both assignments go through the notifying setters, each with a null old
            // value.
            Currency = new GrasslandCurrency();
            DebitNoteLines = new TrackableCollection<DebitNoteLine>();
        }

        /// <summary>
        /// NotMapped keeps Summary out of the Entity Framework mapping and IgnoreDataMember keeps
        /// it out of data-contract serialization, so it is neither stored nor sent with the note.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public List<TaxChargeItem> Summary
        {
            get
            {
                // Summary has no backing field and lives in the Dynamic bag under the key
                // "Summary"; the getter yields null until a value has been set.
                if ( this . Dynamic . ContainsProperty ( "Summary" ) )
                {
                    return this.Dynamic.GetProperty<List<TaxChargeItem>>("Summary");
                }
                return null;
            }
            set
            {
                // The old value must be read before SetProperty overwrites the bag entry, or old
                // and new would be the same list.
                var oldValue = Summary;
                this.Dynamic.SetProperty("Summary", value);
                // Unlike the other properties, this setter raises the entity's own
                // OnPropertyChanged as well as the NotificationAmender call, whose last argument
                // re-reads Summary from the bag.
                this.OnPropertyChanged("Summary");
                NotificationAmender<DebitNote>.OnPropertyChanged(this, "Summary", oldValue, value, Summary);
            }
        }

        public string CurrencySymbol
        {
            get
            {
                // Reads through Currency, so it throws NullReferenceException if Currency has been
                // set to null after construction.
                return this.Currency.Symbol;
            }
        }

        public string SendingEmail
        {
            // The sending address is CustomerEmail as stored on the note, not read from Customer,
            // and is null when no email was entered.
            get { return this.CustomerEmail; }
        }
    }
}
