/*
 * Defines a cash bill document: a GrasslandDocumentable carrying customer, shipping, order,
 * currency, tax, branch and store data plus two tracked child collections, lines and receipts. The
 * constructor and the two collection setters attach change handlers, so each Add or Remove on
 * either collection is reported to the bill's EntityHandler under that collection's property name.
 * Added receipts are also marked as added on their own handler. Summary lives in the Dynamic
 * property bag rather than in a mapped column, and SalesOrderDocumentId, ToString and SendingEmail
 * derive their values from related members.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Grassland.Enterprise.Domain.DTO;
using System.Linq.Expressions;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// KnownType lets the data contract serializer accept CashBillLine instances where the bill's
    /// members are serialized.
    /// </summary>
    [AutoDataContract]
    [Document(ShortName = "CB", Color = "Gold")]
    [AutoNotifyPropertyChanged]
    [KnownType(typeof(CashBillLine))]
    public class CashBill : GrasslandDocumentable, IEmailSupport
    {
        /// <summary>
        /// Each backing field is watched by one handler at a time, because the setters detach from
        /// the old collection before attaching to the new one.
        /// </summary>
        private TrackableCollection<CashBillReceipt> cashBillReceipts;
        private TrackableCollection<CashBillLine> cashBillLines;

        public CashBill()
        {
            // The lines collection is assigned to the field, not the property, so no handler is
            // attached yet and no CashBillLines change notification is raised here.
            cashBillLines = new TrackableCollection<CashBillLine>();
            // Assigning through the property setter hooks the receipts handler; replacing
            // CashBillLines later through its setter moves the lines handler to the new collection.
            CashBillReceipts = new TrackableCollection<CashBillReceipt>();
            // Currency starts as a new GrasslandCurrency object rather than null, so ToString's
            // null check passes for a freshly built bill.
            Currency = new GrasslandCurrency();

            // The collection created here is hooked directly; later assignments are hooked by the
            // CashBillLines setter.
            cashBillLines.CollectionChanged += CashBillLines_CollectionChanged;

            // A newly constructed bill is dated with the local current time.
            this.Document.Date = DateTime.Now;

        }

        [DataMember]
        [AutoNotifyProperty]
        public virtual TrackableCollection<CashBillLine> CashBillLines
        {
            get
            {
                return cashBillLines;
            }
            set
            {
                // Replacing the collection records no removals for the old items and no additions
                // for the new ones; only later Add and Remove events on the new collection are
                // recorded. Assigning null leaves the property with no handler attached.
                if (cashBillLines != null)
                {
                    cashBillLines.CollectionChanged -= CashBillLines_CollectionChanged;
                }
                cashBillLines = value;
                if (cashBillLines != null)
                {
                    cashBillLines.CollectionChanged += CashBillLines_CollectionChanged;
                }
                this.OnPropertyChanged("CashBillLines");
            }
        }

        [DataMember]
        [AutoNotifyProperty]
        public virtual TrackableCollection<CashBillReceipt> CashBillReceipts
        {
            get
            {
                return cashBillReceipts;
            }
            set
            {
                // This setter follows the same detach, assign, attach and notify order as
                // CashBillLines, using the receipts handler.
                if (cashBillReceipts != null)
                {
                    cashBillReceipts.CollectionChanged -= CashBillReceipts_CollectionChanged;
                }
                cashBillReceipts = value;
                if (cashBillReceipts != null)
                {
                    cashBillReceipts.CollectionChanged += CashBillReceipts_CollectionChanged;
                }
                this.OnPropertyChanged("CashBillReceipts");
            }
        }

        #region Collection changes related

        /// <summary>
        /// On Add, only receipts whose Id is 0 are recorded. For example, adding receipts with Id 0
        /// and Id 7 records only the first. Each recorded receipt is also marked as added on its
        /// own EntityHandler. On Remove, every removed receipt is recorded whatever its Id.
        /// Replace, Move and Reset actions fall to the default case and record nothing.
        /// </summary>
        private void CashBillReceipts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // OfType drops null entries and items of other types. ToList takes the
                    // filtered items into a list before ForEach runs.
                    var added = e.NewItems.OfType<CashBillReceipt>().Where(x => x.Id == 0).ToList();
                    added.ForEach(x => {
                        EntityHandler.RecordAdditionToCollectionProperties("CashBillReceipts", x);
                        x.EntityHandler.MarkAsAdded();
                    });
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var removed = e.OldItems.OfType<CashBillReceipt>().ToList();
                    removed.ForEach(x => { EntityHandler.RecordRemovalFromCollectionProperties("CashBillReceipts", x); });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This handler uses the same rules as the receipts handler, except that added lines are
        /// not marked as added on their own EntityHandler.
        /// </summary>
        private void CashBillLines_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var added = e.NewItems.OfType<CashBillLine>().Where(x => x.Id == 0).ToList();
                    added.ForEach(x => { EntityHandler.RecordAdditionToCollectionProperties("CashBillLines", x); });
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var removed = e.OldItems.OfType<CashBillLine>().ToList();
                    removed.ForEach(x => { EntityHandler.RecordRemovalFromCollectionProperties("CashBillLines", x); });
                    break;
                default:
                    break;
            }
        }

        #endregion

        [Display(Name = "Order No.")]
        [DataMember]
        [AutoNotifyProperty]
        public string OrderNo
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        public string CustomerName
        {
            get;
            set;
        }

        [DataType(DataType.MultilineText)]
        [DataMember]
        [AutoNotifyProperty]
        public string BillTo
        {
            get;
            set;
        }

        [DataType(DataType.MultilineText)]
        [DataMember]
        [AutoNotifyProperty]
        public string ShipTo
        {
            get;
            set;
        }

        [Display(Name = "Contact Person")]
        [DataMember]
        [AutoNotifyProperty]
        public string CustomerContactPerson
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        [DisplayLink(LinkDisplayBinding = "CustomerName")]
        public int? CustomerId
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        public virtual Customer Customer
        {
            get;
            set;
        }

        [Display(Name = "Fax")]
        [DataMember]
        [AutoNotifyProperty]
        public string CustomerFax
        {
            get;
            set;
        }

        [Display(Name = "Phone")]
        [DataMember]
        [AutoNotifyProperty]
        public string CustomerPhone
        {
            get;
            set;
        }

        [DataType(DataType.EmailAddress)]
        [Display(Name = "Email")]
        [DataMember]
        [AutoNotifyProperty]
        public string CustomerEmail
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        public int? SalesOrderId
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        public virtual SalesOrder SalesOrder
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        public int? CreditNoteId
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        public CreditNote CreditNote
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        public CashBillStatus Status
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        public GrasslandCurrency Currency
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        public int? TaxTableUsedId
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        public TaxTable TaxTableUsed
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        public int? BranchId
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
		public virtual CompanyBranch Branch
        {
            get;
            set;
        }

        /// <summary>
        /// NotMapped and IgnoreDataMember keep this value out of the database mapping and out of
        /// serialization. It is computed on each read and returns an empty string, not null, when
        /// SalesOrder is null.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public string SalesOrderDocumentId
        {
            get
            {
                if (this.SalesOrder != null)
                {
                    return this.SalesOrder.Document.DocumentId;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The total is formatted with the current culture's currency pattern to two decimals. For
        /// example, in an en-US culture a Total of 1234.5 prints as $1,234.50, followed by the
        /// status in parentheses. If Document or Currency is null, the base ToString is used
        /// instead.
        /// </summary>
        public override string ToString() {
            if (this.Document != null && this.Currency != null)
            {
                return string.Format("{0}: {1:c2} ({2})",
                    this.Document.DocumentId,
                    this.Currency.Total,
                    this.Status);
            }
            else
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Summary is held in the Dynamic bag under the key "Summary". The getter returns null when
        /// that key is absent, so callers must handle null. The setter writes the value and raises
        /// the change notification every time, even when the value is unchanged.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public List<TaxChargeItem> Summary
        {
            get
            {
                if (GrasslandDynamicHelper.ContainsProperty(this.Dynamic, "Summary"))
                {
                    return GrasslandDynamicHelper.GetProperty<List<TaxChargeItem>>(this.Dynamic, "Summary");
                }

                return null;
            }
            set
            {
                GrasslandDynamicHelper.SetProperty(this.Dynamic, "Summary", value);
                this.OnPropertyChanged("Summary");
            }
        }

        [DataMember]
        [AutoNotifyProperty]
        public int? SalesPersonId
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        public string SalesPersonName
        {
            get;
            set;
        }

        /// <summary>
        /// The UIHint parameters describe a selection list over Store, keyed by Id, showing Name,
        /// with the header "Select Store".
        /// </summary>
        [DataMember]
        [AutoNotifyProperty]
        [Display(Name = "Store")]
        [UIHint("Selection", "Name", "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "Select Store")]
        public int? StoreId
        {
            get;
            set;
        }

        [DataMember]
        [AutoNotifyProperty]
        public Store Store
        {
            get;
            set;
        }

        /// <summary>
        /// The IEmailSupport address is the customer email, so it is null whenever CustomerEmail
        /// has not been set.
        /// </summary>
        public string SendingEmail
        {
            get
            {
                return this.CustomerEmail;
            }
        }

    }
}
