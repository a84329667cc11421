/*
 * Holds a vendor payment document: who is paid, with what contact and payment-method details, in
 * which currency and status, from which optional branch, and a collection of PaymentLine entries.
 * The constructor gives every new payment a currency object and an empty line collection. Summary
 * tax and charge items live in the Dynamic property bag rather than in a mapped column.
 * Property-change events are passed to NotifyHelper through the explicit interface member.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Grassland.Domain;
using Grassland.Declarative;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using System.Data.Entity;

namespace Grassland.Enterprise.Domain
{
    [AutoNotifyPropertyChanged]
    [Document(Name = "Payment", DocumentTypeName = "Payment", DocumentIdFormat = "P{0:D4}", RevisionFormat = "-{0:D2}")]
    [AutoDataContract]
    [DataContract]
    public partial class Payment : GrasslandDocumentable, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Creating both objects here means code that builds a payment can set currency fields and
        /// add lines at once, without null checks.
        /// </summary>
        public Payment()
        {
            this.Currency = new GrasslandCurrency();
            this.PaymentLines = new TrackableCollection<PaymentLine>();
        }

        /// <summary>
        /// Nullable, so a payment may exist without a linked vendor; the vendor name, contact,
        /// email and fax below are separate values on the payment and are not read through Vendor.
        /// </summary>
        [DataMember]
        public int? VendorId { get; set; }
        [DataMember]
        public virtual Vendor Vendor { get; set; }
        [DataMember]
        [DataType(DataType.MultilineText)]
        public string Address { get; set; }
        [DataMember]
        public string PhonePrimary { get; set; }
        [DataMember]
        public string PhoneAlternative { get; set; }
        [DataMember]
        public GrasslandCurrency Currency { get; set; }
        [DataMember]
        [Display(Name = "Email")]
        [DataType(DataType.EmailAddress)]
        public string VendorEmail { get; set; }
        [DataMember]
        public string VendorFax { get; set; }
        [DataMember]
        public string VendorContact { get; set; }
        [DataMember]
        public string VendorName { get; set; }
        [DataMember]
        public string VendorContactPerson { get; set; }
        /// <summary>
        /// The selection control lists PaymentMethod records, stores their Id here and shows their
        /// Name.
        /// </summary>
        [DataMember]
        [UIHint(uiHint: "Selection", presentationLayer: "Name", controlParameters: new object[] { "Type", typeof(PaymentMethod), "Key", "Id", "Value", "Name", "Header", "Select Payment Methods" })]
        [Display(Name = "Payment Method")]
        public int? PaymentMethodId { get; set; }
        [DataMember]
        public virtual PaymentMethod PaymentMethod { get; set; }
        [DataMember]
        public string PaymentDetail { get; set; }
        [DataMember]
        public PaymentStatus Status { get; set; }

        [DataMember]
        public virtual TrackableCollection<PaymentLine> PaymentLines { get; set; }

        /// <summary>
        /// Excluded from both data-contract serialization and database mapping; the value is kept
        /// under the "Summary" key of Dynamic, so a payment with no such key yields null and looks
        /// the same as one that stored null.
        /// </summary>
        [IgnoreDataMember]
        [NotMapped]
        public List<TaxChargeItem> Summary
        {
            get
            {
                if (this.Dynamic.ContainsProperty("Summary"))
                    return this.Dynamic.GetProperty<List<TaxChargeItem>>("Summary");
                return null;
            }
            set
            {
                // The value is stored before the change event is raised, so listeners that read
                // Summary in their handler see the new list.
                this.Dynamic.SetProperty("Summary", value);
                this.OnPropertyChanged("Summary");
            }
        }

        [DataMember]
        public int? BranchId { get; set; }
        [DataMember]
        public virtual CompanyBranch Branch { get; set; }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
