/*
 * Defines the sales order document, which links a customer with order lines, receipts, invoices
 * and cash bills, plus currency totals and tax data. The constructor creates every collection and
 * hooks change handlers on the lines and receipts. Each add or remove on those two collections is
 * reported to EntityHandler under the property name. LinkDocuments joins the document ids of the
 * linked invoices and cash bills into one display string. Summary is not a stored property; it
 * reads and writes the Dynamic bag.
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Microsoft.Practices.ObjectBuilder2;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Under string.Format, DocumentIdFormat turns 42 into SO00042 and RevisionFormat turns 3 into
    /// -03.
    /// </summary>
    [AutoNotifyPropertyChanged, AutoDataContract]
    [Document(Color = "Tomato", ShortName = "SO", Name = "Sales Order", DocumentTypeName = "SalesOrder", DocumentIdFormat = "SO{0:D5}", RevisionFormat = "-{0:D2}")]
    public class SalesOrder : GrasslandDocumentable, IEmailSupport
    {
        /// <summary>
        /// A new order starts with empty collections rather than null ones. Only the line
        /// collection created here gets the line handler, because the SalesOrderLines property has
        /// no setter logic. Receipts are hooked through their own setter.
        /// </summary>
        public SalesOrder()
        {
            SalesOrderLines = new TrackableCollection<SalesOrderLine>();

            SalesOrderReceipts = new TrackableCollection<SalesOrderReceipt>();

            Invoices = new TrackableCollection<Invoice>();

            CashBills = new TrackableCollection<CashBill>();

            // AddMonths clamps to the last day of a shorter month, so the default stays a valid
            // date one calendar month ahead at midnight.
            DeliveryDate = DateTime.Today.AddMonths(1);

            Currency = new GrasslandCurrency();

            SalesOrderLines.CollectionChanged += SalesOrderLines_CollectionChanged;
        }

        /// <summary>
        /// Reports each change to the order lines to EntityHandler, using the name
        /// "SalesOrderLines". Replace, Move and Reset fall through the switch, so nothing is
        /// recorded for them.
        /// </summary>
        void SalesOrderLines_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Only lines with Id 0 are recorded as additions. A line with a nonzero Id is
                    // skipped.
                    var newItems = e.NewItems.OfType<SalesOrderLine>().Where(x => x.Id == 0).ToList();

                    newItems.ForEach(x =>
                        {
                            this.EntityHandler.RecordAdditionToCollectionProperties("SalesOrderLines", x);
                        });
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    // Removals are not filtered by Id, so every removed line is recorded, whether
                    // or not it was ever added through this handler.
                    var oldItems = e.OldItems.OfType<SalesOrderLine>().ToList();


                    oldItems.ForEach(x =>
                        {
                            this.EntityHandler.RecordRemovalFromCollectionProperties("SalesOrderLines", x);
                        });
                    break;
            }
        }

        /// <summary>
        /// Does for receipts what the line handler does for lines, under the name
        /// "SalesOrderReceipts". It is attached only through the SalesOrderReceipts setter.
        /// </summary>
        void SalesOrderReceipts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                        var newItems = e.NewItems.OfType<SalesOrderReceipt>().Where(x => x.Id == 0).ToList();

                        newItems.ForEach(x =>
                            {
                                this.EntityHandler.RecordAdditionToCollectionProperties("SalesOrderReceipts", x);
                            });
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        var oldItems = e.OldItems.OfType<SalesOrderReceipt>().ToList();


                        oldItems.ForEach(x =>
                            {
                                this.EntityHandler.RecordRemovalFromCollectionProperties("SalesOrderReceipts", x);
                            });
                        break;
                }
        }

        /// <summary>
        /// The address used for email is the customer email, so it is null or empty whenever
        /// CustomerEmail is.
        /// </summary>
        public string SendingEmail
        {
            get { return CustomerEmail; }
        }

        [Display(Name = "Order No.")]
        [DataMember]
        public string OrderNo { get; set; }

        [DataMember]
        public string CustomerName { get; set; }



        [DataMember]
        [DataType(DataType.MultilineText)]
        public string BillTo  { get; set; }

        [DataMember]
        [DataType(DataType.MultilineText)]
        public string ShipTo { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        [Display(Name = "Contact Person")]
        [DataMember]
        public string CustomerContactPerson { get; set; }

        [DataMember]
        [DisplayLink(LinkDisplayBinding = "CustomerName")]
        public int? CustomerId { get; set; }

        [DataMember]
        public virtual Customer Customer { get; set; }

        /// <summary>
        /// 传真
        /// </summary>
        [Display(Name = "Fax")]
        [DataMember]
        public string CustomerFax { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        [Display(Name = "Phone")]
        [DataMember]
        public string CustomerPhone { get; set; }

        /// <summary>
        /// 电邮
        /// </summary>
        [Display(Name = "Email"), DataType(DataType.EmailAddress)]
        [DataMember]
        public string CustomerEmail { get; set; }

        [DataMember]
        public int? QuotationId { get; set; }
        [DataMember]
        public Quotation Quotation { get; set; }

        [DataMember]
        public string QuotationName { get; set; }

        [DataMember]
        public int? BranchId { get; set; }

        [DataMember]
        public virtual CompanyBranch Branch { get; set; }

        /// <summary>
        /// A backing field lets the setter detach the handler from the old collection before it is
        /// replaced.
        /// </summary>
        private TrackableCollection<SalesOrderReceipt> salesOrderReceipts;

        [DataMember]
        public virtual TrackableCollection<SalesOrderLine> SalesOrderLines { get; set; }

        [DataMember]
        public virtual TrackableCollection<SalesOrderReceipt> SalesOrderReceipts
        {
            get
            {
                return this.salesOrderReceipts;
            }
            // Detaching first, then attaching, means assigning the same collection again still
            // leaves exactly one subscription. A replaced collection stops reporting to this
            // order.
            set
            {
                if(this.salesOrderReceipts != null){
                    this.salesOrderReceipts.CollectionChanged -= SalesOrderReceipts_CollectionChanged;
                }
                salesOrderReceipts = value;
                if (this.salesOrderReceipts != null){
                    this.salesOrderReceipts.CollectionChanged += SalesOrderReceipts_CollectionChanged;
                }
                OnPropertyChanged("SalesOrderReceipts");
            }
        }

        [DataMember]
        public virtual TrackableCollection<Invoice> Invoices { get; set; }
        [DataMember]
        public virtual TrackableCollection<CashBill> CashBills { get; set; }

        /// <summary>
        /// Invoice ids come first, then cash bill ids. With invoices A and B and bill C the result
        /// is "A, B, C". With none, the result is an empty string.
        /// </summary>
        public string LinkDocuments
        {
            get
            {
                List<string> ids = new List<string>();

                if (Invoices != null)
                    ids.AddRange(Invoices.Select(x => x.DocumentId));
                if(CashBills != null)
                    ids.AddRange(CashBills.Select(x => x.DocumentId));

                return string.Join(", ", ids);
            }
        }

        [DataMember]
        public SalesOrderStatus Status { get; set; }

        [DataMember]
        public DateTime? DeliveryDate { get; set; }

        [DataMember]
        public GrasslandCurrency Currency { get; set; }

        [DataMember]
        public int? TaxTableUsedId { get; set; }

        [DataMember]
        public TaxTable TaxTableUsed { get; set; }

        /// <summary>
        /// The value lives in the Dynamic property bag, not in a mapped or serialized member. The
        /// getter returns null until a value has been set.
        /// </summary>
        [IgnoreDataMember]
        [NotMapped]
        public List<TaxChargeItem> Summary
        {
            get
            {
                if (Dynamic.ContainsProperty("Summary") == true)
                    return Dynamic.GetProperty<List<TaxChargeItem>>("Summary");
                else
                    return null;
            }
            set
            {
                // The change is raised on every assignment, even when the same list is assigned
                // again.
                Dynamic.SetProperty("Summary", value);
                OnPropertyChanged("Summary");
            }
        }

        [DataMember]
        public int? SalesPersonId { get; set; }

        [DataMember]
        public string SalesPersonName { get; set; }

        /// <summary>
        /// Falls back to the base text when Document or Currency is missing, since both are
        /// dereferenced below.
        /// </summary>
        public override string ToString()
        {
            if (Document == null || Currency == null)
                return base.ToString();

            // Produces the document id, the total as currency with two decimals in the current
            // culture, and the status, for example "id: total (status)".
            return string.Format("{0}: {1:c2} ({2})", Document.DocumentId, Currency.Total, Status);
        }
    }
}
