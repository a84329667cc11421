/*
 * Models a delivery note and its lines as data-contract entities. Every property setter saves the
 * previous value and passes old and new values to OnPropertyChanged. DeliveryNote holds customer,
 * invoice, store and branch data, each relation kept twice: as a nullable id and as a navigation
 * object, set independently. It also holds a trackable collection of DeliveryNoteLine items that
 * the constructor creates empty. Each line refers back to its note, an invoice line and a product,
 * and carries ordered, delivered, current and balance quantities, none computed here from the
 * others.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;


namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// KnownType lists DeliveryNoteLine for the data contract serializer, matching the element type
    /// carried in DeliveryNoteLines.
    /// </summary>
    [AutoDataContract]
    [KnownType(typeof(DeliveryNoteLine))]
    public class DeliveryNote : GrasslandDocumentable
    {

        #region fields
        /// <summary>
        /// Starts with an empty line collection so a new note can take lines without a null check.
        /// The data contract serializer creates objects without running constructors, so a
        /// deserialized note whose payload lacks the collection keeps it null. The setter can also
        /// assign null.
        /// </summary>
        public DeliveryNote()
        {
            DeliveryNoteLines = new TrackableCollection<DeliveryNoteLine>();
        }

        private string _orderNo;

        [DataMember]
        public string OrderNo
        {
            get { return _orderNo; }
            set
            {
                // The old value is read before the field is assigned, because reading OrderNo
                // afterwards would return the new value. Every setter in this file repeats this
                // pattern.
                var oldValue = OrderNo;
                _orderNo = value;
                // No equality check comes first, so assigning the value already held still calls
                // OnPropertyChanged. The lambda identifies the property by expression rather than
                // by a string.
                OnPropertyChanged(s => OrderNo, oldValue, value);
            }
        }

        private string _customerName;

        [DataMember]
        public string CustomerName
        {
            get { return _customerName; }
            set
            {
                var oldValue = CustomerName;
                _customerName = value;
                OnPropertyChanged( s => CustomerName, oldValue, value);
            }
        }


        private string _billTo;

        /// <summary>
        /// MultilineText is a display hint for a multi-line editor; it sets no length or format
        /// limit.
        /// </summary>
        [DataMember]
        [DataType(DataType.MultilineText)]
        public string BillTo
        {
            get { return _billTo; }
            set
            {
                var oldValue = BillTo;
                _billTo = value;
                OnPropertyChanged(s => BillTo, oldValue, value);
            }
        }

        private string _shipTo;

        [DataMember]
        [DataType(DataType.MultilineText)]
        public string ShipTo
        {
            get { return _shipTo; }
            set
            {
                var oldValue = ShipTo;
                _shipTo = value;
                OnPropertyChanged(s => ShipTo, oldValue, value);
            }
        }

        private string _customerContact;

        [DataMember]
        public string CustomerContact
        {
            get { return _customerContact; }
            set
            {
                var oldValue = CustomerContact;
                _customerContact = value;
                OnPropertyChanged(s => CustomerContact, oldValue, value);
            }
        }

        /// <summary>
        /// CustomerId and the Customer object below are separate fields. Setting one never updates
        /// the other, so callers keep them consistent themselves.
        /// </summary>
        private int? _customerId;

        /// <summary>
        /// The binding names CustomerName as a plain string, so renaming that property means
        /// updating this text too.
        /// </summary>
        [DataMember]
        [DisplayLink(LinkDisplayBinding = "CustomerName")]
        public int? CustomerId
        {
            get { return _customerId; }
            set
            {
                var oldValue = CustomerId;
                _customerId = value;
                OnPropertyChanged(s => CustomerId, oldValue, value);
            }
        }

        private Customer _customer;

        [DataMember]
        public Customer Customer
        {
            get { return _customer; }
            set
            {
                var oldValue = Customer;
                _customer = value;
                OnPropertyChanged(s => Customer, oldValue, value);
            }
        }

        private string _customerFax;

        [DataMember]
        public string CustomerFax
        {
            get { return _customerFax; }
            set
            {
                var oldValue = CustomerFax;
                _customerFax = value;
                OnPropertyChanged(s => CustomerFax, oldValue, value);
            }
        }

        private string _customerPhone;

        [DataMember]
        public string CustomerPhone
        {
            get { return _customerPhone; }
            set
            {
                var oldValue = CustomerPhone;
                _customerPhone = value;
                OnPropertyChanged(s => CustomerPhone, oldValue, value);
            }
        }

        private string _customerEmail;

        /// <summary>
        /// DataType.EmailAddress only marks display intent; it does not check the address format.
        /// </summary>
        [DataMember]
        [DataType(DataType.EmailAddress)]
        public string CustomerEmail
        {
            get { return _customerEmail; }
            set
            {
                var oldValue = CustomerEmail;
                _customerEmail = value;
                OnPropertyChanged(s => CustomerEmail, oldValue, value);
            }
        }

        /// <summary>
        /// InvoiceId, the Invoice object and the INVID string are three independent values, and
        /// none of these setters syncs them.
        /// </summary>
        private int? _invoiceId;

        [DataMember]
        public int? InvoiceId
        {
            get { return _invoiceId; }
            set
            {
                var oldValue = InvoiceId;
                _invoiceId = value;
                OnPropertyChanged(s => InvoiceId, oldValue, value);
            }
        }

        private Invoice _invoice;

        [DataMember]
        public Invoice Invoice
        {
            get { return _invoice; }
            set
            {
                var oldValue = Invoice;
                _invoice = value;
                OnPropertyChanged(s => Invoice, oldValue, value);
            }
        }

        private string _invid;

        /// <summary>
        /// Display supplies the "Invoice ID" label that UI code shows for INVID.
        /// </summary>
        [DataMember]
        [Display(Name = "Invoice ID")]
        public string INVID
        {
            get { return _invid; }
            set
            {
                var oldValue = INVID;
                _invid = value;
                OnPropertyChanged(s => INVID, oldValue, value);
            }
        }

        private DeliveryNoteStatus _status;

        [DataMember]
        public DeliveryNoteStatus Status
        {
            get { return _status; }
            set
            {
                var oldValue = Status;
                _status = value;
                OnPropertyChanged(s => Status, oldValue, value);
            }
        }

        /// <summary>
        /// Holds the note's lines; the constructor fills it with an empty collection.
        /// </summary>
        private TrackableCollection<DeliveryNoteLine> _deliveryNoteLines;

        [DataMember]
        public TrackableCollection<DeliveryNoteLine> DeliveryNoteLines
        {
            get { return _deliveryNoteLines; }
            set
            {
                // Only replacing the whole collection passes through this setter. Adding or
                // removing lines on an existing collection does not reach OnPropertyChanged here.
                var oldValue = _deliveryNoteLines;
                _deliveryNoteLines = value;
                OnPropertyChanged(s => DeliveryNoteLines, oldValue, value);
            }
        }


        private int? _storeId;
        /// <summary>
        /// After the template hint and presentation layer, UIHint reads the remaining arguments as
        /// key/value pairs: Type, Key, Value, Header. They must stay even in number, with unique
        /// string keys, or the attribute throws when its parameters are read.
        /// </summary>
        [DataMember]
        [UIHint("Selection", "Name", "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "Select Store")]
        [Display(Name = "Store")]
        public int? StoreId
        {
            get { return _storeId; }
            set
            {
                var oldValue = StoreId;
                _storeId = value;
                OnPropertyChanged(s => StoreId, oldValue, value);
            }
        }

        private Store _store;
        [DataMember]
        public Store Store
        {
            get { return _store;}
            set
            {
                var oldValue = Store;
                _store = value;
                OnPropertyChanged(s => Store, oldValue, value);
            }
        }

        /// <summary>
        /// BranchId and Branch follow the same rule as the other id/object pairs: each is set
        /// independently.
        /// </summary>
        private int? _branchId;

        [DataMember]
        public int? BranchId
        {
            get { return _branchId; }
            set
            {
                var oldValue = BranchId;
                _branchId = value;
                OnPropertyChanged(s => BranchId, oldValue, value);
            }
        }

        private CompanyBranch _branch;
        /// <summary>
        /// Branch is the only virtual property in this class, so a derived type can override only
        /// this one.
        /// </summary>
        [DataMember]
        public virtual CompanyBranch Branch
        {
            get { return _branch; }
            set
            {
                var oldValue = Branch;
                _branch = value;
                OnPropertyChanged(s => Branch, oldValue, value);
            }
        }
        #endregion
    }

    /// <summary>
    /// One line of a delivery note, linking an invoice line and a product to the quantities
    /// delivered.
    /// </summary>
    [AutoDataContract]
    public class DeliveryNoteLine : GrasslandStandardEntity
    {
        /// <summary>
        /// Leaves every field at its default: the two int ids at 0, and the nullable values and
        /// references at null.
        /// </summary>
        public DeliveryNoteLine()
        { }

        /// <summary>
        /// InvoiceLineId cannot be null, so a line with no invoice line holds 0 rather than null.
        /// </summary>
        private int _invoiceLineId;

        [DataMember]
        public int InvoiceLineId
        {
            get { return _invoiceLineId; }
            set
            {
                var oldValue = InvoiceLineId;
                _invoiceLineId = value;
                OnPropertyChanged(s => InvoiceLineId, oldValue, value);
            }
        }

        private InvoiceLine _invoiceLine;
        [DataMember]
        public InvoiceLine InvoiceLine
        {
            get { return _invoiceLine; }
            set
            {
                var oldValue = InvoiceLine;
                _invoiceLine = value;
                OnPropertyChanged(s => InvoiceLine, oldValue, value);
            }
        }

        /// <summary>
        /// DeliveryNoteId and DeliveryNote are plain properties; their setters do not add the line
        /// to, or remove it from, the parent's DeliveryNoteLines.
        /// </summary>
        private int _deliveryNoteId;

        [DataMember]
        public int DeliveryNoteId
        {
            get { return _deliveryNoteId; }
            set
            {
                var oldValue = DeliveryNoteId;
                _deliveryNoteId = value;
                OnPropertyChanged(s => DeliveryNoteId, oldValue, value);
            }
        }

        private DeliveryNote _deliveryNote;

        [DataMember]
        public DeliveryNote DeliveryNote
        {
            get { return _deliveryNote; }
            set
            {
                var oldValue = DeliveryNote;
                _deliveryNote = value;
                OnPropertyChanged(s => DeliveryNote, oldValue, value);
            }
        }

        /// <summary>
        /// ProductId is nullable, unlike the invoice-line and note ids, so a line can exist without
        /// a product.
        /// </summary>
        private int? _productId;

        [DataMember]
        public int? ProductId
        {
            get { return _productId; }
            set
            {
                var oldValue = ProductId;
                _productId = value;
                OnPropertyChanged(s => ProductId, oldValue, value);
            }
        }

        private Product _product;

        [DataMember]
        public Product Product
        {
            get { return _product; }
            set
            {
                var oldValue = Product;
                _product = value;
                OnPropertyChanged(s => Product, oldValue, value);
            }
        }

        /// <summary>
        /// All four quantities are nullable doubles, so null means unset rather than zero.
        /// </summary>
        private double? _quantityOrdered;

        [DataMember]
        public double? QuantityOrdered
        {
            get { return _quantityOrdered; }
            set
            {
                var oldValue = QuantityOrdered;
                _quantityOrdered = value;
                OnPropertyChanged(s => QuantityOrdered, oldValue, value);
            }
        }

        private double? _quantityDelivered;

        [DataMember]
        public double? QuantityDelivered
        {
            get { return _quantityDelivered; }
            set
            {
                var oldValue = QuantityDelivered;
                _quantityDelivered = value;
                OnPropertyChanged(s => QuantityDelivered, oldValue, value);
            }
        }

        private double? _quantity;

        [DataMember]
        public double? Quantity
        {
            get { return _quantity; }
            set
            {
                var oldValue = Quantity;
                _quantity = value;
                OnPropertyChanged(s => Quantity, oldValue, value);
            }
        }

        /// <summary>
        /// Balance is stored, not derived. With QuantityOrdered 10 and QuantityDelivered 4, Balance
        /// keeps whatever was last assigned rather than becoming 6.
        /// </summary>
        private double? _balance;

        [DataMember]
        public double? Balance
        {
            get { return _balance; }
            set
            {
                var oldValue = Balance;
                _balance = value;
                OnPropertyChanged(s => Balance, oldValue, value);
            }
        }

        private string _item;

        [DataMember]
        public string Item
        {
            get { return _item; }
            set
            {
                var oldValue = Item;
                _item = value;
                OnPropertyChanged(s => Item, oldValue, value);
            }
        }

        private string _description;

        [DataMember]
        public string Description
        {
            get { return _description; }
            set
            {
                var oldValue = Description;
                _description = value;
                OnPropertyChanged(s => Description, oldValue, value);
            }
        }

        /// <summary>
        /// No and Order are separate nullable ints; nothing here numbers or sorts the lines.
        /// </summary>
        private int? _no;

        [DataMember]
        public int? No
        {
            get { return _no; }
            set
            {
                var oldValue = No;
                _no = value;
                OnPropertyChanged(s => No, oldValue, value);
            }
        }

        private int? _order;

        [DataMember]
        public int? Order
        {
            get { return _order; }
            set
            {
                var oldValue = Order;
                _order = value;
                OnPropertyChanged(s => Order, oldValue, value);
            }
        }

        /// <summary>
        /// Unit is free text with no link to the product's own data.
        /// </summary>
        private string _unit;

        [DataMember]
        public string Unit
        {
            get { return _unit; }
            set
            {
                var oldValue = Unit;
                _unit = value;
                OnPropertyChanged(s => Unit, oldValue, value);
            }
        }
    }
}
