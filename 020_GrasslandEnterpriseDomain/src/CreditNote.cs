/*
 * Holds a sales credit note issued against a customer's earlier sales, optionally linked to an
 * invoice. Customer contact and billing details are stored as copied text alongside the customer
 * and invoice links. The currency totals and credit lines are created up front. A tax summary is
 * kept in the base class's dynamic property bag rather than as a mapped field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Grassland.Declarative;
using System.Runtime.Serialization;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Enterprise.Domain.DTO;
using System.ComponentModel.DataAnnotations.Schema;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Representing sales document for credit any previous sales made by a customer
    /// </summary>
    [KnownType(typeof(CreditNoteLine))]
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    [DataContract]
    public class CreditNote : GrasslandDocumentable, IEmailSupport
    {
        /// <summary>
        /// Creates the currency and an empty line collection so that ToString, CurrencySymbol and
        /// adding lines work on a new note; ReceiptLines is not created here and starts null.
        /// </summary>
        public CreditNote()
        {
            this.Currency = new GrasslandCurrency();
            CreditNoteLines = new TrackableCollection<CreditNoteLine>();
        }

        /// <summary>
        /// Nullable link to the customer; the UI displays CustomerName for it, so both should be
        /// set together.
        /// </summary>
        [AutoDataMember]
        [DisplayLink(LinkDisplayBinding = "CustomerName")]
        public int? CustomerId { get; set; }

        [AutoDataMember]
        public virtual Customer Customer { get; set; }

        /// <summary>
        /// Required text copy of the customer's name, kept even when CustomerId is null.
        /// </summary>
        [Required]
        [AutoDataMember]
        public String CustomerName { get; set; }

        /// <summary>
        /// Nullable link to the credited invoice, displayed through InvoiceDocumentId, which should
        /// be filled alongside it.
        /// </summary>
        [DisplayLink(LinkDisplayBinding = "InvoiceDocumentId")]
        [AutoDataMember]
        public int? InvoiceId { get; set; }

        [AutoDataMember]
        public virtual Invoice Invoice { get; set; }

        [AutoDataMember]
        public String ReferenceNumber { get; set; }

        [AutoDataMember]
        [Display(Name = "Contact")]
        public String CustomerContact { get; set; }

        [AutoDataMember]
        [Display(Name = "Fax")]
        public String CustomerFax { get; set; }

        [AutoDataMember]
        [Display(Name = "Phone")]
        public String CustomerPhone { get; set; }

        [AutoDataMember]
        [Display(Name = "Email")]
        [DataType(DataType.EmailAddress)]
        public String CustomerEmail { get; set; }

        [AutoDataMember]
        [Required]
        [DataType(DataType.MultilineText)]
        public String BillTo { get; set; }

        [AutoDataMember]
        [Display(Name = "Invoice")]
        public String InvoiceDocumentId { get; set; }

        [AutoDataMember]
        public GrasslandCurrency Currency { get; set; }

        [AutoDataMember]
        public TrackableCollection<CreditNoteLine> CreditNoteLines { get; set; }

        [AutoDataMember]
        public TrackableCollection<ReceiptLine> ReceiptLines { get; set; }

        [AutoDataMember]
        [Display(Name = "Contact Person")]
        public String CustomerContactPerson { get; set; }

        /// <summary>
        /// Read-only alias that returns CustomerEmail, so changing CustomerEmail changes the
        /// sending address.
        /// </summary>
        public String SendingEmail
        {
            get { return this.CustomerEmail; }
        }

        [AutoDataMember]
        public CreditNoteStatus Status { get; set; }

        /// <summary>
        /// With a Document and a Currency whose Total is 12.5, this gives the DocumentId, the total
        /// in the current culture's currency format with two decimals, and the Status in
        /// parentheses; if either is null it falls back to the base text.
        /// </summary>
        public override string ToString()
        {
            if (this.Document != null && this.Currency != null)
                return string.Format("{0}: {1:c2} ({2})", this.Document.DocumentId, this.Currency.Total, this.Status);
            else
                return base.ToString();
        }

        /// <summary>
        /// Reads through Currency without a null check, so Currency must not be set to null before
        /// this is read.
        /// </summary>
        public string CurrencySymbol
        {
            get { return this.Currency.Symbol; }
        }

        // We will need the Summary of line by line Charge
        [IgnoreDataMember]
        [NotMapped]
        public List<TaxChargeItem> Summary
        {
            // Reads the "Summary" entry from the dynamic bag and returns null when it was never
            // set; because of NotMapped and IgnoreDataMember it is not a mapped column and not
            // part of the data contract.
            get
            {
                // Return null if not exist
                if (this.Dynamic.ContainsProperty("Summary"))
                    return this.Dynamic.GetProperty<List<TaxChargeItem>>("Summary");
                else
                    return null;
            }
            // Stores the list in the bag first, then raises the change notification so listeners
            // read the new value.
            set
            {
                this.Dynamic.SetProperty("Summary", value);
                this.OnPropertyChanged("Summary");
            }
        }

        [AutoDataMember]
        public int? SalesPersonId { get; set; }

        [AutoDataMember]
        public String SalesPersonName { get; set; }

        [AutoDataMember]
        public int? TaxTableUsedId { get; set; }

        [AutoDataMember]
        public TaxTable TaxTableUsed { get; set; }

        /// <summary>
        /// Offers a selection of Store records keyed by Id and shown by Name.
        /// </summary>
        [AutoDataMember]
        [UIHint("Selection", "Name", "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "Select Store")]
        [Display(Name="Store")]
        public int? StoreId { get; set; }

        [AutoDataMember]
        public Store Store { get; set; }

        [AutoDataMember]
        public CreditNoteType Type { get; set; }

        [AutoDataMember]
        public int? BranchId { get; set; }

        [AutoDataMember]
        public virtual CompanyBranch Branch { get; set; }
    }
}
