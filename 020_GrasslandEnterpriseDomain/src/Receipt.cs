/*
 * Models a receipt document that records a customer's payment. It holds customer contact details,
 * branch, payment method, currency totals and status, plus a trackable collection of receipt lines
 * that link to the invoices or credit notes being settled. The Summary tax and charge list is kept
 * in the inherited Dynamic property bag instead of a mapped, serialized column. SendingEmail
 * exposes the customer email for IEmailSupport, and ToString gives a short label built from the
 * document id, total and status.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract]
    [DataContract, KnownType(typeof(ReceiptLine))]
    [Document(ShortName = "R", Color = "ForestGreen")]
    [AutoNotifyPropertyChanged]
    public class Receipt : GrasslandDocumentable, IEmailSupport
    {
        /// <summary>
        /// Creating Currency and ReceiptLines here means a newly constructed receipt can have its
        /// totals and lines used at once without null checks.
        /// </summary>
        public Receipt()
        {
            Currency = new GrasslandCurrency();
            ReceiptLines = new TrackableCollection<ReceiptLine>();
        }

        #region Data Members

        [DataMember]
        [DisplayLink(LinkDisplayBinding = "CustomerName")]
        public int? CustomerId { get; set; }

        [DataMember]
        public virtual Customer Customer { get; set; }

        [DataMember]
        [DataType(DataType.MultilineText)]
        public string Address { get; set; }

        [DataMember]
        public string PhonePrimary { get; set; }

        [DataMember]
        public string PhoneAlternative { get; set; }

        [DataMember]
        public string PaymentReference { get; set; }

        [DataMember]
        public GrasslandCurrency Currency { get; set; }
        
        [Display(Name = "Email")]
        [DataMember, DataType(DataType.EmailAddress)]
        public string CustomerEmail { get; set; }

        [DataMember]
        public string CustomerFax { get; set; }

        [DataMember]
        public string CustomerContact { get; set; }

        [DataMember]
        public ReceiptStatus Status { get; set; }

        [DataMember]
        public int? BranchId { get; set; }

        [DataMember]
        public virtual CompanyBranch Branch { get; set; }

        [DataMember]
        public TrackableCollection<ReceiptLine> ReceiptLines { get; set; }
        #endregion

        #region IEmailSupport
        public string SendingEmail
        {
            // Reads CustomerEmail directly, so whatever is entered in the Email field is the
            // address used for sending.
            get
            {
                return this.CustomerEmail;
            }
        }
        #endregion

        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public string CustomerContactPerson { get; set; }

        [DataMember]
        [UIHint("Selection", "Name", "Type", typeof(PaymentMethod), "Key", "Id", "Value", "Name", "Header", "Select Payment Methods")]
        [Display(Name = "Payment Method")]
        public int? PaymentMethodId { get; set; }

        [DataMember]
        public virtual PaymentMethod PaymentMethod { get; set; }

        /// <summary>
        /// Not mapped to storage and excluded from the data contract, so its value lives only under
        /// the "Summary" key of Dynamic.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public List<TaxChargeItem> Summary
        {
            get
            {
                // Returns null, not an empty list, when the key has never been set.
                return GrasslandDynamicHelper.ContainsProperty(Dynamic, "Summary") ? GrasslandDynamicHelper.GetProperty<List<TaxChargeItem>>(Dynamic, "Summary") : null;
            }
            set
            {
                GrasslandDynamicHelper.SetProperty(Dynamic, "Summary", value);
                // Change notification for Summary is raised explicitly here after the value is
                // written into Dynamic.
                OnPropertyChanged("Summary");
            }
        }

        /// <summary>
        /// The "c2" format uses the current culture's currency symbol, so DocumentId 42 and Total
        /// 150.5 under a US culture give "42: $150.50 (" followed by the Status name and ")".
        /// </summary>
        public override string ToString()
        {
            // Falls back to the base text whenever Document or Currency is null.
            if (Document != null && Currency != null)
                return String.Format("{0}: {1:c2} ({2})", Document.DocumentId, Currency.Total, Status);
            else
                return base.ToString();
        }
    }
}
