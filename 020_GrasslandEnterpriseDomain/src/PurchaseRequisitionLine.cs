/*
 * Defines two change-notifying domain entities: a purchase requisition line, holding an item's
 * quantity and unit value, and a self-billed invoice, holding vendor, store, branch and tax
 * details plus its line and payment collections. Every property setter reads the old value, stores
 * the new one, then passes both to NotificationAmender so change notification is centralized, and
 * each class's explicit INotifyPropertyChangedAmendment implementation hands the resulting event
 * args to NotifyHelper. The invoice also subscribes to its line collection so that additions and
 * removals are recorded with its EntityHandler. Both classes compute a read-only Total from their
 * other values.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using Grassland.Foundation;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Purchase requisition line represent purchase request for a particular good
    /// </summary>
    [AutoDataContract]
    [DataContract]
    [AutoNotifyPropertyChanged]
    public class PurchaseRequisitionLine
        : GrasslandStandardEntity, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Backing fields for the requisition line; they are written only through the property
        /// setters, so every change is reported through NotificationAmender.
        /// </summary>
        private int _PurchaseRequisitionId;
        private PurchaseRequisition _PurchaseRequisition;
        private string _Item;
        private string _Description;
        private decimal? _UnitValue;
        private double? _Quantity;
        private int? _No;
        private int? _Order;
        private string _Unit;
        private int? _ProductId;
        private Product _Product;
        private TrackableCollection<PurchaseOrderLine> _PurchaseOrderLines;

        /// <summary>
        /// Constructor
        /// </summary>
        public PurchaseRequisitionLine()
        {
            // Created here so a new line never starts with a null collection; the
            // PurchaseOrderLines setter can still replace it, or set it to null.
            PurchaseOrderLines = new TrackableCollection<PurchaseOrderLine>();
        } 
        
        /// <summary>
        /// parent
        /// </summary>
        [DataMember]
        public int PurchaseRequisitionId
        {
            get { return _PurchaseRequisitionId; }
            set
            {
                // The old value is read through the getter before the field is written; the call
                // then receives the old value, the incoming value and the value read back after
                // the write. Every setter in this document follows this pattern.
                var oldValue = PurchaseRequisitionId;
                _PurchaseRequisitionId = value;
                NotificationAmender<PurchaseRequisitionLine>.OnPropertyChanged(this, "PurchaseRequisitionId", oldValue, value, PurchaseRequisitionId);
            }
        }
        
        /// <summary>
        /// parent
        /// </summary>
        [DataMember]
        public virtual PurchaseRequisition PurchaseRequisition
        {
            // The navigation property and PurchaseRequisitionId are stored independently; setting
            // one does not update the other here.
            get { return _PurchaseRequisition; }
            set
            {
                var oldValue = PurchaseRequisition;
                _PurchaseRequisition = value;
                NotificationAmender<PurchaseRequisitionLine>.OnPropertyChanged(this, "PurchaseRequisition", oldValue, value, PurchaseRequisition);
            }
        }
        
        /// <summary>
        /// Item number
        /// </summary>
        [DataMember]
        public string Item
        {
            get { return _Item; }
            set
            {
                var oldValue = Item;
                _Item = value;
                NotificationAmender<PurchaseRequisitionLine>.OnPropertyChanged(this, "Item", oldValue, value, Item);
            }
        }
        
        /// <summary>
        /// description
        /// </summary>
        [DataMember]
        public string Description
        {
            get { return _Description; }
            set
            {
                var oldValue = Description;
                _Description = value;
                NotificationAmender<PurchaseRequisitionLine>.OnPropertyChanged(this, "Description", oldValue, value, Description);
            }
        }
        
        /// <summary>
        /// unit value
        /// </summary>
        [RaiseChanged("Total")]
        [DataMember]
        public decimal? UnitValue
        {
            // UnitValue and Quantity carry RaiseChanged("Total") and use OnQuickPropertyChanged
            // rather than OnPropertyChanged; they are the only inputs to the calculated Total.
            get { return _UnitValue; }
            set
            {
                var oldValue = UnitValue;
                _UnitValue = value;
                // Called with the same arguments as the other setters, only through the quick
                // variant.
                NotificationAmender<PurchaseRequisitionLine>.OnQuickPropertyChanged(this, "UnitValue", oldValue, value, UnitValue);
            }
        }
        
        /// <summary>
        /// quantity
        /// </summary>
        [RaiseChanged("Total")]
        [DataMember]
        public double? Quantity
        {
            // Stored as a nullable double while UnitValue is a nullable decimal; Total converts
            // this value to decimal before multiplying.
            get { return _Quantity; }
            set
            {
                var oldValue = Quantity;
                _Quantity = value;
                NotificationAmender<PurchaseRequisitionLine>.OnQuickPropertyChanged(this, "Quantity", oldValue, value, Quantity);
            }
        }
        
        /// <summary>
        /// number, for grid
        /// </summary>
        [DataMember]
        public int? No
        {
            // No and Order are independent nullable integers; nothing in this class keeps them in
            // step with each other or with the line's position in a collection.
            get { return _No; }
            set
            {
                var oldValue = No;
                _No = value;
                NotificationAmender<PurchaseRequisitionLine>.OnPropertyChanged(this, "No", oldValue, value, No);
            }
        }
        
        /// <summary>
        /// order for reorder
        /// </summary>
        [DataMember]
        public int? Order
        {
            get { return _Order; }
            set
            {
                var oldValue = Order;
                _Order = value;
                NotificationAmender<PurchaseRequisitionLine>.OnPropertyChanged(this, "Order", oldValue, value, Order);
            }
        }
        
        /// <summary>
        /// measurement unit
        /// </summary>
        [DataMember]
        public string Unit
        {
            get { return _Unit; }
            set
            {
                var oldValue = Unit;
                _Unit = value;
                NotificationAmender<PurchaseRequisitionLine>.OnPropertyChanged(this, "Unit", oldValue, value, Unit);
            }
        }
        
        /// <summary>
        /// optional product link
        /// </summary>
        [DataMember]
        public int? ProductId
        {
            // Nullable, so a line can exist without a product; as with the parent link, the id and
            // the Product reference are set separately.
            get { return _ProductId; }
            set
            {
                var oldValue = ProductId;
                _ProductId = value;
                NotificationAmender<PurchaseRequisitionLine>.OnPropertyChanged(this, "ProductId", oldValue, value, ProductId);
            }
        }
        
        /// <summary>
        /// optional product link
        /// </summary>
        [DataMember]
        public Product Product
        {
            get { return _Product; }
            set
            {
                var oldValue = Product;
                _Product = value;
                NotificationAmender<PurchaseRequisitionLine>.OnPropertyChanged(this, "Product", oldValue, value, Product);
            }
        }
        
        /// <summary>
        /// Unlike SelfBilledInvoiceLines, replacing this collection attaches no CollectionChanged
        /// handler, so changes to its contents are not recorded by this class.
        /// </summary>
        [DataMember]
        public TrackableCollection<PurchaseOrderLine> PurchaseOrderLines
        {
            get { return _PurchaseOrderLines; }
            set
            {
                var oldValue = PurchaseOrderLines;
                _PurchaseOrderLines = value;
                NotificationAmender<PurchaseRequisitionLine>.OnPropertyChanged(this, "PurchaseOrderLines", oldValue, value, PurchaseOrderLines);
            }
        }
        
        /// <summary>
        /// calculated column for total
        /// </summary>
        /// <value>total</value>
        public decimal? Total
        {
            get
            {
                // Total is null unless both inputs are present. Example: Quantity 2.5 and
                // UnitValue 4.00 give (decimal)2.5 × 4.00 = 10.00. The explicit double-to-decimal
                // cast throws OverflowException for NaN, infinity or a quantity beyond the decimal
                // range.
                if (Quantity != null && UnitValue != null)
                    return (decimal)Quantity.Value * UnitValue.Value;
                else
                    return null;
            }
        }

        /// <summary>
        /// Explicit implementation, so it is reachable only through an
        /// INotifyPropertyChangedAmendment reference; it passes the ready-made event args to
        /// NotifyHelper.RaiseArgEvent with this instance as the source.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs arg)
        {
            NotifyHelper.RaiseArgEvent(this, arg);
        }

    } // class PurchaseRequisitionLine


    /// <summary>
    /// Supplier invoice. It is different from QuotationFromSupplier in stage and
    /// the directions of information flow.
    /// </summary>
    [Document(Color = "Teal", ShortName = "SBI")]
    [AutoDataContract]
    [DataContract]
    [KnownType(typeof(SelfBilledInvoiceLine))]
    [AutoNotifyPropertyChanged]
    public class SelfBilledInvoice
        : GrasslandDocumentable, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Backing fields for the invoice; the two collections and Currency are the only reference
        /// fields given values by the constructor, and PaymentLines is not among them.
        /// </summary>
        private TrackableCollection<SelfBilledInvoiceLine> _SelfBilledInvoiceLines;
        private TrackableCollection<PaymentLine> _PaymentLines;
        private string _VendorName;
        private string _AttentionTo;
        private string _ShipTo;
        private string _VendorContact;
        private string _VendorPhone;
        private string _VendorFax;
        private string _VendorEmail;
        /// <summary>
        /// Set to a new GrasslandCurrency by the constructor, so a freshly built invoice has a
        /// non-null currency until something assigns null.
        /// </summary>
        private GrasslandCurrency _Currency;
        private int? _VendorId;
        private Vendor _Vendor;
        /// <summary>
        /// A value type, so a new invoice starts at the enum's default value rather than null.
        /// </summary>
        private SelfBillInvoiceStatus _Status;
        private int? _TaxTableUsedId;
        private TaxTable _TaxTableUsed;
        private int? _StoreId;
        private Store _Store;
        private string _SupplierInvoice;
        private int? _BranchId;
        private CompanyBranch _Branch;

        /// <summary>
        /// Invoice lines. The constructor creates this collection; the setter subscribes to each
        /// collection it is given so that additions and removals are recorded with the EntityHandler.
        /// </summary>
        [DataMember]
        public TrackableCollection<SelfBilledInvoiceLine> SelfBilledInvoiceLines
        {
            get { return _SelfBilledInvoiceLines; }
            set
            {
                var oldValue = SelfBilledInvoiceLines;
                // Detaching from the old collection before attaching to the new one keeps exactly
                // one subscription, even when the same collection is assigned again (the -= then
                // += cancel out to a single handler). Without the detach, a replaced collection
                // would keep recording changes against this invoice.
                if (oldValue != null) oldValue.CollectionChanged -= SelfBilledInvoiceLines_CollectionChanged;
                if (value != null) value.CollectionChanged += SelfBilledInvoiceLines_CollectionChanged;
                _SelfBilledInvoiceLines = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "SelfBilledInvoiceLines", oldValue, value, SelfBilledInvoiceLines);
            }
        }

        [DataMember]
        public TrackableCollection<PaymentLine> PaymentLines
        {
            // The constructor does not create this collection, so it stays null until assigned; it
            // has no CollectionChanged handler either.
            get { return _PaymentLines; }
            set
            {
                var oldValue = PaymentLines;
                _PaymentLines = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "PaymentLines", oldValue, value, PaymentLines);
            }
        }

        public SelfBilledInvoice()
        {
            // Assigned through the property setter, so this initial value is also reported through
            // NotificationAmender.
            Currency = new GrasslandCurrency();
            // The SelfBilledInvoiceLines setter moves the change handler onto each collection it
            // is given, this one and any assigned later (by deserialization or the data layer).
            SelfBilledInvoiceLines = new TrackableCollection<SelfBilledInvoiceLine>();
        }

        /// <summary>
        /// Translates collection events into EntityHandler records under the property name
        /// "SelfBilledInvoiceLines". Only Add and Remove are handled; any other action records
        /// nothing.
        /// </summary>
        void SelfBilledInvoiceLines_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        // Only added lines with Id 0 are recorded; a line arriving with a non-zero
                        // Id, for example when an existing collection is filled, is skipped.
                        // OfType drops nulls and items of other types, and ToList takes a snapshot
                        // before the records are made.
                        e.NewItems.OfType<SelfBilledInvoiceLine>().Where(x => x.Id == 0).ToList().ForEach(x =>
                        {
                            this.EntityHandler.RecordAdditionToCollectionProperties("SelfBilledInvoiceLines", x);
                        });
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        // Every removed line is recorded whatever its Id, including lines with Id
                        // 0 that were recorded as additions moments before.
                        e.OldItems.OfType<SelfBilledInvoiceLine>().ToList().ForEach(x =>
                        {
                            this.EntityHandler.RecordRemovalFromCollectionProperties("SelfBilledInvoiceLines", x);
                        });
                    }
                    break;
                // Replace, Move and Reset land here and record nothing, so contents dropped
                // through a Reset are not recorded as removals.
                default:
                    break;
            }
        }

        /// <summary>
        /// The supplier name
        /// </summary>
        [DataMember]
        public string VendorName
        {
            get { return _VendorName; }
            set
            {
                var oldValue = VendorName;
                _VendorName = value;
                // Vendor details such as this name are plain strings stored on the invoice itself,
                // separate from the Vendor reference and VendorId.
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "VendorName", oldValue, value, VendorName);
            }
        }

        /// <summary>
        /// from contact
        /// </summary>
        [DataType(System.ComponentModel.DataAnnotations.DataType.MultilineText)]
        [DataMember]
        public string AttentionTo
        {
            get { return _AttentionTo; }
            set
            {
                var oldValue = AttentionTo;
                _AttentionTo = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "AttentionTo", oldValue, value, AttentionTo);
            }
        }

        /// <summary>
        /// from address
        /// </summary>
        [DataType(System.ComponentModel.DataAnnotations.DataType.MultilineText)]
        [DataMember]
        public string ShipTo
        {
            get { return _ShipTo; }
            set
            {
                var oldValue = ShipTo;
                _ShipTo = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "ShipTo", oldValue, value, ShipTo);
            }
        }

        /// <summary>
        /// Vendor contact
        /// </summary>
        [DataMember]
        public string VendorContact
        {
            get { return _VendorContact; }
            set
            {
                var oldValue = VendorContact;
                _VendorContact = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "VendorContact", oldValue, value, VendorContact);
            }
        }

        /// <summary>
        /// Vendor phone
        /// </summary>
        [DataMember]
        public string VendorPhone
        {
            get { return _VendorPhone; }
            set
            {
                var oldValue = VendorPhone;
                _VendorPhone = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "VendorPhone", oldValue, value, VendorPhone);
            }
        }

        /// <summary>
        /// Vendor fax
        /// </summary>
        [DataMember]
        public string VendorFax
        {
            get { return _VendorFax; }
            set
            {
                var oldValue = VendorFax;
                _VendorFax = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "VendorFax", oldValue, value, VendorFax);
            }
        }

        /// <summary>
        /// Vendor email
        /// </summary>
        [DataType(System.ComponentModel.DataAnnotations.DataType.EmailAddress)]
        [DataMember]
        public string VendorEmail
        {
            get { return _VendorEmail; }
            set
            {
                var oldValue = VendorEmail;
                _VendorEmail = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "VendorEmail", oldValue, value, VendorEmail);
            }
        }

        [DataMember]
        public GrasslandCurrency Currency
        {
            get { return _Currency; }
            set
            {
                var oldValue = Currency;
                _Currency = value;
                // Replacing the currency object is reported; changes made inside the existing
                // GrasslandCurrency instance do not pass through this setter.
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "Currency", oldValue, value, Currency);
            }
        }

        /// <summary>
        /// Identify the supplier as the source of the document
        /// </summary>
        [DataMember]
        public int? VendorId
        {
            get { return _VendorId; }
            set
            {
                var oldValue = VendorId;
                _VendorId = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "VendorId", oldValue, value, VendorId);
            }
        }

        /// <summary>
        /// Identify the supplier as the source of the document
        /// </summary>
        [DataMember]
        public Vendor Vendor
        {
            get { return _Vendor; }
            set
            {
                var oldValue = Vendor;
                _Vendor = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "Vendor", oldValue, value, Vendor);
            }
        }

        /// <summary>
        /// Status of supplier invoice activities
        /// </summary>
        [DataMember]
        public SelfBillInvoiceStatus Status
        {
            get { return _Status; }
            set
            {
                var oldValue = Status;
                _Status = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "Status", oldValue, value, Status);
            }
        }

        /// <summary>
        /// Summarize the tax and charge
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public List<DTO.TaxChargeItem> Summary
        {
            get
            {
                // Summary has no backing field: it lives in the Dynamic property bag, and
                // NotMapped plus IgnoreDataMember keep it out of both the data mapping and the
                // data contract. The getter returns null until a value has been stored.
                if (Dynamic.ContainsProperty("Summary") == true)
                    return Dynamic.GetProperty<List<DTO.TaxChargeItem>>("Summary");
                else
                    return null;
            }
            set
            {
                var oldValue = Summary;
                Dynamic.SetProperty("Summary", value);
                // Two notification paths run here: the base OnPropertyChanged for "Summary", then
                // the NotificationAmender call made by every other setter.
                this.OnPropertyChanged("Summary");
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "Summary", oldValue, value, Summary);
            }
        }

        [DataMember]
        public int? TaxTableUsedId
        {
            get { return _TaxTableUsedId; }
            set
            {
                var oldValue = TaxTableUsedId;
                _TaxTableUsedId = value;
                // TaxTableUsedId and TaxTableUsed are kept as separate fields; assigning one
                // leaves the other untouched.
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "TaxTableUsedId", oldValue, value, TaxTableUsedId);
            }
        }

        [DataMember]
        public TaxTable TaxTableUsed
        {
            get { return _TaxTableUsed; }
            set
            {
                var oldValue = TaxTableUsed;
                _TaxTableUsed = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "TaxTableUsed", oldValue, value, TaxTableUsed);
            }
        }

        /// <summary>
        /// Where this invoice from
        /// </summary>
        [Display(Name = "Store")]
        [UIHint("Selection", "Name", "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "Select Store")]
        [DataMember]
        public int? StoreId
        {
            // The UIHint on StoreId names the "Selection" template and passes key/value pairs
            // telling it to list Store entities with Id as the key, Name as the shown value and
            // "Select Store" as the header.
            get { return _StoreId; }
            set
            {
                var oldValue = StoreId;
                _StoreId = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "StoreId", oldValue, value, StoreId);
            }
        }

        /// <summary>
        /// Where this invoice from
        /// </summary>
        [DataMember]
        public Store Store
        {
            get { return _Store; }
            set
            {
                var oldValue = Store;
                _Store = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "Store", oldValue, value, Store);
            }
        }

        /// <summary>
        /// The company invoice
        /// </summary>
        [DataMember]
        public string SupplierInvoice
        {
            get { return _SupplierInvoice; }
            set
            {
                var oldValue = SupplierInvoice;
                _SupplierInvoice = value;
                // A free-text invoice reference, stored independently of the invoice's own
                // document identity.
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "SupplierInvoice", oldValue, value, SupplierInvoice);
            }
        }

        /// <summary>
        /// Summarize final amount of this self billed invoice
        /// </summary>
        public string Total
        {
            get
            {
                // Returns the TotalText of the last summary item flagged FinalAmount; e.g. for
                // items [subtotal, tax, grand total (FinalAmount)] it returns the grand total's
                // text. With no Summary it returns an empty string, but a Summary with no flagged
                // item, including an empty list, makes Last throw InvalidOperationException.
                if (Summary != null)
                    return Summary.Last(x => x.FinalAmount == true).TotalText;
                else
                    return string.Empty;
            }
        }


        /// <summary>
        /// The branch linked branch
        /// </summary>
        [DataMember]
        public int? BranchId
        {
            get { return _BranchId; }
            set
            {
                var oldValue = BranchId;
                _BranchId = value;
                // BranchId and the virtual Branch navigation are set independently, following the
                // same id-plus-reference pattern as Vendor, Store and TaxTableUsed.
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "BranchId", oldValue, value, BranchId);
            }
        }

        /// <summary>
        /// The branch linked branch
        /// </summary>
        [DataMember]
        public virtual CompanyBranch Branch
        {
            get { return _Branch; }
            set
            {
                var oldValue = Branch;
                _Branch = value;
                NotificationAmender<SelfBilledInvoice>.OnPropertyChanged(this, "Branch", oldValue, value, Branch);
            }
        }

        /// <summary>
        /// Same bridge as on the requisition line: the args built by NotificationAmender are raised
        /// through NotifyHelper with this invoice as the sender.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs arg)
        {
            NotifyHelper.RaiseArgEvent(this, arg);
        }

    } // class SelfBilledInvoice

}
