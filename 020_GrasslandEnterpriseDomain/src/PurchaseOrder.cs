/*
 * Models a purchase order as a persisted, serializable document with vendor details, currency,
 * status and child collections of lines, invoices, payments and goods received notes. The
 * constructor assigns the line collection through its property, so the setter attaches
 * PurchaseOrderLines_CollectionChanged. That handler reports newly added unsaved lines and removed
 * lines to EntityHandler under the name "PurchaseOrderLines". Summary lives in the Dynamic
 * property bag rather than a mapped column, and Total reads its text from the summary's last
 * final-amount item.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [Document(ShortName = "PO", Color = "Teal")]
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [KnownType(typeof(PurchaseOrderLine))]
    public class PurchaseOrder : GrasslandDocumentable, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Backing field for PurchaseOrderLines, kept explicit so the setter can move the
        /// CollectionChanged subscription from the old collection to the new one.
        /// </summary>
        private TrackableCollection<PurchaseOrderLine> purchaseOrderLines;

        public PurchaseOrder()
        {
            Currency = new GrasslandCurrency();
            // Assigned through the property rather than the field, so the change handler is
            // attached from the start.
            PurchaseOrderLines = new TrackableCollection<PurchaseOrderLine>();
            GoodsReceivedNotes = new TrackableCollection<GoodsReceivedNote>();
            PurchaseInvoices = new TrackableCollection<PurchaseInvoice>();
        }

        /// <summary>
        /// Only Add and Remove are recorded; Replace, Move and Reset fall to the default branch and
        /// are ignored.
        /// </summary>
        private void PurchaseOrderLines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only lines with Id 0 are recorded as additions, so adding a line that
                    // already has an Id, for example 42, records nothing.
                    e.NewItems.OfType<PurchaseOrderLine>().Where(x => x.Id == 0).ToList().ForEach(x =>
                    {
                        EntityHandler.RecordAdditionToCollectionProperties("PurchaseOrderLines", x);
                    });
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Every removed line is recorded, whatever its Id.
                    e.OldItems.OfType<PurchaseOrderLine>().ToList().ForEach(x =>
                    {
                        EntityHandler.RecordRemovalFromCollectionProperties("PurchaseOrderLines", x);
                    });
                    break;
                default:
                    break;
            }
        }

        [DataMember]
        public string VendorName { get; set; }

        [DataMember]
        [DataType(DataType.MultilineText)]
        public string AttentionTo { get; set; }

        [DataMember]
        [DataType(DataType.MultilineText)]
        public string ShipTo { get; set; }

        [DataMember]
        public string VendorContact { get; set; }

        [DataMember]
        public string VendorPhone { get; set; }

        [DataMember]
        public string VendorFax { get; set; }

        [DataMember]
        [DataType(DataType.EmailAddress)]
        public string VendorEmail { get; set; }

        [DataMember]
        public GrasslandCurrency Currency { get; set; }

        [DataMember]
        [DisplayLink(LinkDisplayBinding = "VendorName")]
        public int? VendorId { get; set; }

        [DataMember]
        public virtual Vendor Vendor { get; set; }

        [DataMember]
        public PurchaseOrderStatus Status { get; set; }

        [DataMember]
        public int? BranchId { get; set; }

        [DataMember]
        public virtual CompanyBranch Branch { get; set; }

        [DataMember]
        public virtual TrackableCollection<PurchaseOrderLine> PurchaseOrderLines
        {
            get { return purchaseOrderLines; }
            set
            {
                // Detaching from the old collection first stops a replaced collection from still
                // reporting its changes into this order; a null value is accepted and simply
                // leaves no subscription.
                if (purchaseOrderLines != null)
                {
                    purchaseOrderLines.CollectionChanged -= PurchaseOrderLines_CollectionChanged;
                }
                purchaseOrderLines = value;
                if (purchaseOrderLines != null)
                {
                    purchaseOrderLines.CollectionChanged += PurchaseOrderLines_CollectionChanged;
                }
                OnPropertyChanged("PurchaseOrderLines");
            }
        }

        [DataMember]
        public virtual TrackableCollection<PurchaseInvoice> PurchaseInvoices { get; set; }

        [DataMember]
        public virtual TrackableCollection<PaymentLine> PaymentLines { get; set; }

        [DataMember]
        public virtual TrackableCollection<GoodsReceivedNote> GoodsReceivedNotes { get; set; }

        [IgnoreDataMember]
        [NotMapped]
        public System.Collections.Generic.List<TaxChargeItem> Summary
        {
            get
            {
                // Summary is NotMapped and not serialized, so it exists only in Dynamic, and the
                // getter yields null until something sets it.
                return Dynamic.ContainsProperty("Summary") ?
                    Dynamic.GetProperty<System.Collections.Generic.List<TaxChargeItem>>("Summary") : null;
            }
            set
            {
                Dynamic.SetProperty("Summary", value);
                OnPropertyChanged("Summary");
            }
        }

        [DataMember]
        public int? TaxTableUsedId { get; set; }

        [DataMember]
        public TaxTable TaxTableUsed { get; set; }

        [DataMember]
        [Display(Name = "Store")]
        [UIHint("Selection", "Name", new object[] { "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "Select Store" })]
        public int? StoreId { get; set; }

        [DataMember]
        public Store Store { get; set; }

        [DataMember]
        public string SupplierInvoice { get; set; }

        public string Total
        {
            get
            {
                // Summary must hold at least one item with FinalAmount set, or Last throws. Last
                // picks the latest such item, so for items [subtotal, tax, total] where only total
                // has FinalAmount set, total's TotalText is returned. Without a summary the result
                // is an empty string.
                if (Summary != null)
                {
                    return Summary.Last(x => x.FinalAmount).TotalText;
                }
                return string.Empty;
            }
        }

        [DataMember]
        public System.DateTime? ExpectedArrivalDate { get; set; }

        /// <summary>
        /// Explicit implementation that hands the ready-made event args to
        /// NotifyHelper.RaiseArgEvent with this order as the source.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
