/*
 * Represents one line of a purchase invoice. It holds the owning invoice by id and by reference,
 * the item, unit value, quantity, discount, number and order, unit, description, product by id and
 * by reference, and tax charge code, plus a computed Total. Each setter reads the old value
 * through the getter, stores the new value, and reports both to NotificationAmender under the
 * property's name. The constructor subscribes the line to its own PropertyChanged event, so a
 * change to Quantity or UnitValue also raises a change for Total, which has no setter of its own.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoNotifyPropertyChanged]
    [DataContract]
    [AutoDataContract]
    public class PurchaseInvoiceLine : GrasslandStandardEntity, ITaxable, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Writing any of these backing fields directly bypasses its setter and so skips the
        /// NotificationAmender call.
        /// </summary>
        private int purchaseInvoiceId;
        private PurchaseInvoice purchaseInvoice;
        private String item;
        private Nullable<decimal> unitValue;
        private Nullable<double> quantity;
        private Nullable<double> discount;
        private Nullable<int> no;
        private Nullable<int> order;
        private String unit;
        private String description;
        private Nullable<int> productId;
        private Product product;
        private string taxChargeCode;

        /// <summary>
        /// The handler is attached to the instance's own event, so the line only references itself
        /// and no unsubscription is needed when it is discarded.
        /// </summary>
        public PurchaseInvoiceLine()
        {
            PropertyChanged += PurchaseInvoiceLine_PropertyChanged;
        }


        /// <summary>
        /// Property names are compared as string literals, so renaming Quantity or UnitValue
        /// without updating these strings silently stops the Total notification. Changes to other
        /// properties, Discount included, do not trigger it, because Total does not read them.
        /// </summary>
        private void PurchaseInvoiceLine_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // recalculate total if either quantity or unitvalue is changed
            if(e.PropertyName == "Quantity" || e.PropertyName == "UnitValue")
            {
                // Total is computed and has no setter that could announce a change, so its change
                // is raised here by name.
                OnPropertyChanged("Total");
            }
        }

        [DataMember]
        public int PurchaseInvoiceId
        {
            get
            {
                return purchaseInvoiceId;
            }
            set
            {
                // For example, changing PurchaseInvoiceId from 5 to 7 passes 5 as the old value, 7
                // as the incoming value and 7 as the value read back.
                int oldvalue = this.PurchaseInvoiceId;
                purchaseInvoiceId = value;
                NotificationAmender<PurchaseInvoiceLine>.OnPropertyChanged(this, "PurchaseInvoiceId", oldvalue, value, this.PurchaseInvoiceId);
            }
        }

        /// <summary>
        /// PurchaseInvoiceId and the PurchaseInvoice reference are set independently, and neither
        /// setter updates the other.
        /// </summary>
        [DataMember]
        public PurchaseInvoice PurchaseInvoice
        {
            get
            {
                return purchaseInvoice;
            }
            set
            {
                PurchaseInvoice oldvalue = this.PurchaseInvoice;
                purchaseInvoice = value;
                NotificationAmender<PurchaseInvoiceLine>.OnPropertyChanged(this, "PurchaseInvoice", oldvalue, value, this.PurchaseInvoice);
            }
        }

        [DataMember]
        public String Item
        {
            get
            {
                return item;
            }
            set
            {
                String oldvalue = this.Item;
                item = value;
                NotificationAmender<PurchaseInvoiceLine>.OnPropertyChanged(this, "Item", oldvalue, value, this.Item);
            }
        }

        /// <summary>
        /// A null UnitValue makes Total null.
        /// </summary>
        [DataMember]
        public Nullable<decimal> UnitValue
        {
            get
            {
                return unitValue;
            }
            set
            {
                Nullable<decimal> oldvalue = this.UnitValue;
                unitValue = value;
                NotificationAmender<PurchaseInvoiceLine>.OnPropertyChanged(this, "UnitValue", oldvalue, value, this.UnitValue);
            }
        }

        /// <summary>
        /// Quantity is a double but UnitValue is a decimal, so the two are combined only in Total,
        /// through a cast.
        /// </summary>
        [DataMember]
        public Nullable<double> Quantity
        {
            get
            {
                return quantity;
            }
            set
            {
                Nullable<double> oldvalue = this.Quantity;
                quantity = value;
                NotificationAmender<PurchaseInvoiceLine>.OnPropertyChanged(this, "Quantity", oldvalue, value, this.Quantity);
            }
        }

        [DataMember]
        public Nullable<double> Discount
        {
            get
            {
                return discount;
            }
            set
            {
                Nullable<double> oldvalue = this.Discount;
                discount = value;
                NotificationAmender<PurchaseInvoiceLine>.OnPropertyChanged(this, "Discount", oldvalue, value, this.Discount);
            }
        }

        [DataMember]
        public Nullable<int> No
        {
            get
            {
                return no;
            }
            set
            {
                Nullable<int> oldvalue = this.No;
                no = value;
                NotificationAmender<PurchaseInvoiceLine>.OnPropertyChanged(this, "No", oldvalue, value, this.No);
            }
        }

        [DataMember]
        public Nullable<int> Order
        {
            get
            {
                return order;
            }
            set
            {
                Nullable<int> oldvalue = this.Order;
                order = value;
                NotificationAmender<PurchaseInvoiceLine>.OnPropertyChanged(this, "Order", oldvalue, value, this.Order);
            }
        }

        [DataMember]
        public String Unit
        {
            get
            {
                return unit;
            }
            set
            {
                String oldvalue = this.Unit;
                unit = value;
                NotificationAmender<PurchaseInvoiceLine>.OnPropertyChanged(this, "Unit", oldvalue, value, this.Unit);
            }
        }

        [DataMember]
        public String Description
        {
            get
            {
                return description;
            }
            set
            {
                String oldvalue = this.Description;
                description = value;
                NotificationAmender<PurchaseInvoiceLine>.OnPropertyChanged(this, "Description", oldvalue, value, this.Description);
            }
        }

        /// <summary>
        /// ProductId and Product are stored separately, and setting one leaves the other unchanged.
        /// </summary>
        [DataMember]
        public Nullable<int> ProductId
        {
            get
            {
                return productId;
            }
            set
            {
                Nullable<int> oldvalue = this.ProductId;
                productId = value;
                NotificationAmender<PurchaseInvoiceLine>.OnPropertyChanged(this, "ProductId", oldvalue, value, this.ProductId);
            }
        }

        [DataMember]
        public Product Product
        {
            get
            {
                return product;
            }
            set
            {
                Product oldvalue = this.Product;
                product = value;
                NotificationAmender<PurchaseInvoiceLine>.OnPropertyChanged(this, "Product", oldvalue, value, this.Product);
            }
        }

        /// <summary>
        /// Total is recalculated on every read from Quantity and UnitValue only, and has neither a
        /// backing field nor a DataMember attribute. For example, Quantity 2.5 and UnitValue 4.00
        /// give 10.000. If either one is null, the result is null. Casting a double that is NaN,
        /// infinite or beyond decimal's range throws OverflowException.
        /// </summary>
        public Nullable<decimal> Total
        {
            get
            {
                if (Quantity.HasValue && UnitValue.HasValue)
                    return (decimal)Quantity.Value * UnitValue.Value;
                return null;
            }
        }

        /// <summary>
        /// TaxChargeCode is a plain string that is stored and reported like the other properties.
        /// No tax arithmetic happens in this class.
        /// </summary>
        [DataMember]
        public string TaxChargeCode
        {
            get
            {
                return taxChargeCode;
            }
            set
            {
                var oldvalue = this.TaxChargeCode;
                taxChargeCode = value;
                NotificationAmender<PurchaseInvoiceLine>.OnPropertyChanged(this, "TaxChargeCode", oldvalue, value, this.TaxChargeCode);
            }
        }

        /// <summary>
        /// This is an explicit interface implementation, reachable only through an
        /// INotifyPropertyChangedAmendment reference. It passes the event arguments unchanged to
        /// NotifyHelper.RaiseArgEvent together with this instance.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            NotifyHelper.RaiseArgEvent(this, e);
        }
    }
}
