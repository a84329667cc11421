/*
 * Defines a purchase invoice document that holds vendor contact details, currency, status, tax
 * table, store, branch and source purchase order, all serialized as data contract members. The
 * invoice lines collection is observed. Its setter moves a change handler onto whichever
 * collection is assigned. The handler reports added lines whose Id is 0, and every removed line,
 * to EntityHandler under the "PurchaseInvoiceLines" name. A tax summary lives in the base Dynamic
 * property bag rather than in a mapped column, and Total reads its text from the summary's
 * final-amount item.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [Document(ShortName = "PI", Color = "CadetBlue")]
    [AutoDataContract,
    AutoNotifyPropertyChanged,
    KnownType(typeof(PurchaseInvoiceLine))]
    public class PurchaseInvoice : GrasslandDocumentable
    {
        /// <summary>
        /// Assigning through the PurchaseInvoiceLines setter attaches the change handler from the
        /// start, so lines added right after construction are recorded.
        /// </summary>
        public PurchaseInvoice()
        {
            Currency = new GrasslandCurrency();
            PurchaseInvoiceLines = new TrackableCollection<PurchaseInvoiceLine>();
        }

        /// <summary>
        /// Records changes to the invoice lines with EntityHandler. The property name string it
        /// passes must match the PurchaseInvoiceLines property.
        /// </summary>
        private void DirectPurchaseOrderLines_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Only lines with Id 0 are recorded as additions. Re-adding a line with Id 5,
                    // for example, records nothing, while removals below are recorded whatever the
                    // Id.
                    e.NewItems.OfType<PurchaseInvoiceLine>()
                        .Where(x => x.Id == 0)
                        .ToList()
                        .ForEach(x => this.EntityHandler.RecordAdditionToCollectionProperties("PurchaseInvoiceLines", x));
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    e.OldItems.OfType<PurchaseInvoiceLine>()
                        .ToList()
                        .ForEach(x => this.EntityHandler.RecordRemovalFromCollectionProperties("PurchaseInvoiceLines", x));
                    break;
                // Replace, Move and Reset events pass through here without recording anything.
                default:
                    break;
            }
        }

        #region Generated Properties

        [DataMember]
        public string VendorName { get; set; }

        [DataType(DataType.MultilineText)]
        [DataMember]
        public string AttentionTo { get; set; }

        [DataType(DataType.MultilineText)]
        [DataMember]
        public string ShipTo { get; set; }

        [DataMember]
        public string VendorContact { get; set; }

        [DataMember]
        public string VendorPhone { get; set; }

        [DataMember]
        public string VendorFax { get; set; }

        [DataType(DataType.EmailAddress)]
        [DataMember]
        public string VendorEmail { get; set; }

        [DataMember]
        public GrasslandCurrency Currency { get; set; }

        /// <summary>
        /// The link to the vendor is displayed using the VendorName text.
        /// </summary>
        [DisplayLink(LinkDisplayBinding = "VendorName")]
        [DataMember]
        public int? VendorId { get; set; }

        [DataMember]
        public virtual Vendor Vendor { get; set; }

        [DataMember]
        public PurchaseInvoiceStatus Status { get; set; }

        private TrackableCollection<PurchaseInvoiceLine> purchaseInvoiceLines;
        [DataMember]
        public virtual TrackableCollection<PurchaseInvoiceLine> PurchaseInvoiceLines
        {
            get { return purchaseInvoiceLines; }
            set
            {
                // The handler is detached from the old collection before the swap, so later edits
                // to a replaced collection are not recorded. Assigning null leaves no handler
                // attached at all.
                if (purchaseInvoiceLines != null) purchaseInvoiceLines.CollectionChanged -= DirectPurchaseOrderLines_CollectionChanged;
                purchaseInvoiceLines = value;
                if (purchaseInvoiceLines != null) purchaseInvoiceLines.CollectionChanged += DirectPurchaseOrderLines_CollectionChanged;
            }
        }

        [DataMember]
        public virtual TrackableCollection<PaymentLine> PaymentLines { get; set; }

        /// <summary>
        /// Summary is neither mapped nor serialized. It survives only in the base Dynamic bag.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public List<TaxChargeItem> Summary
        {
            get
            {
                // Returns null until Summary has been set once, which Total relies on.
                if (base.Dynamic.ContainsProperty("Summary"))
                    return base.Dynamic.GetProperty<List<TaxChargeItem>>("Summary");
                else
                    return null;
            }
            set
            {
                base.Dynamic.SetProperty("Summary", value);
                // The change notification is raised explicitly, because the value is stored in the
                // Dynamic bag rather than in a field.
                this.OnPropertyChanged("Summary");
            }
        }

        [DataMember]
        public int? TaxTableUsedId { get; set; }

        [DataMember]
        public TaxTable TaxTableUsed { get; set; }

        [Display(Name = "Store")]
        [UIHint("Selection", "Name", new object[] { "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "Select Store" })]
        [DataMember]
        public int? StoreId { get; set; }

        [DataMember]
        public Store Store { get; set; }

        [DataMember]
        public string SupplierInvoice { get; set; }

        public string Total
        {
            get
            {
                // Gives an empty string when there is no summary. Otherwise it takes the last item
                // whose FinalAmount is true. Last throws if the list is empty or has no such item.
                return Summary == null ? string.Empty : Summary.Last(x => x.FinalAmount).TotalText;
            }
        }

        #endregion

        [DataMember]
        public int? BranchId { get; set; }

        [DataMember]
        public virtual CompanyBranch Branch { get; set; }

        [DataMember]
        public int? PurchaseOrderId { get; set; }

        [DataMember]
        public virtual PurchaseOrder PurchaseOrder { get; set; }
    }

}
