/*
 * Represents one line of a work order request: its number and order, the product by id and by
 * reference, the item code, the description, the owning request by id and by reference, and the
 * quantity. Each setter reads the current value through the getter, stores the new value, and then
 * passes the property name, the old value, the incoming value and the value read back to
 * NotificationAmender. The explicit interface method hands change event arguments to NotifyHelper.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Grassland.Declarative;
using System.Runtime.Serialization;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain.EnterpriseData
{
    [AutoNotifyPropertyChanged]
    [DataContract]
    [AutoDataContract]
    public class WorkOrderRequestLine: GrasslandStandardEntity, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// Writing a backing field directly bypasses its property setter and so skips the
        /// NotificationAmender call.
        /// </summary>
        private Nullable<int> no;
        private Nullable<int> order;
        private Nullable<int> productId;
        private Product product;
        private String itemCode;
        private String description;
        private int workOrderRequestId;
        private WorkOrderRequest workOrderRequest;
        private Nullable<double> quantity;

        [DataMember]
        public Nullable<int> No
        {
            get
            {
                return no;
            }
            set
            {
                // The old value is read before the assignment because reading it afterwards would
                // return the new value, and the old and new values passed on would be identical.
                // The name string must match the property exactly, since it is passed as text.
                Nullable<int> oldvalue = this.No;
                no = value;
                NotificationAmender<WorkOrderRequestLine>.OnPropertyChanged(this, "No", oldvalue, value, this.No);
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
                NotificationAmender<WorkOrderRequestLine>.OnPropertyChanged(this, "Order", oldvalue, value, this.Order);
            }
        }

        /// <summary>
        /// ProductId and Product are stored separately, and setting one does not update the other,
        /// so callers must keep the two consistent.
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
                NotificationAmender<WorkOrderRequestLine>.OnPropertyChanged(this, "ProductId", oldvalue, value, this.ProductId);
            }
        }

        /// <summary>
        /// Product is virtual, so a derived class can override its getter and setter.
        /// </summary>
        [DataMember]
        public virtual Product Product
        {
            get
            {
                return product;
            }
            set
            {
                Product oldvalue = this.Product;
                product = value;
                NotificationAmender<WorkOrderRequestLine>.OnPropertyChanged(this, "Product", oldvalue, value, this.Product);
            }
        }

        [DataMember]
        public String ItemCode
        {
            get
            {
                return itemCode;
            }
            set
            {
                String oldvalue = this.ItemCode;
                itemCode = value;
                NotificationAmender<WorkOrderRequestLine>.OnPropertyChanged(this, "ItemCode", oldvalue, value, this.ItemCode);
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
                NotificationAmender<WorkOrderRequestLine>.OnPropertyChanged(this, "Description", oldvalue, value, this.Description);
            }
        }

        /// <summary>
        /// WorkOrderRequestId is a non-nullable int, so a line that has not been assigned one reads
        /// 0. Like ProductId, it is not kept in sync with the WorkOrderRequest reference.
        /// </summary>
        [DataMember]
        public int WorkOrderRequestId
        {
            get
            {
                return workOrderRequestId;
            }
            set
            {
                int oldvalue = this.WorkOrderRequestId;
                workOrderRequestId = value;
                NotificationAmender<WorkOrderRequestLine>.OnPropertyChanged(this, "WorkOrderRequestId", oldvalue, value, this.WorkOrderRequestId);
            }
        }

        [DataMember]
        public virtual WorkOrderRequest WorkOrderRequest
        {
            get
            {
                return workOrderRequest;
            }
            set
            {
                WorkOrderRequest oldvalue = this.WorkOrderRequest;
                workOrderRequest = value;
                NotificationAmender<WorkOrderRequestLine>.OnPropertyChanged(this, "WorkOrderRequest", oldvalue, value, this.WorkOrderRequest);
            }
        }

        /// <summary>
        /// Quantity starts as null, which is distinct from zero.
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
                NotificationAmender<WorkOrderRequestLine>.OnPropertyChanged(this, "Quantity", oldvalue, value, this.Quantity);
            }
        }

        /// <summary>
        /// This is an explicit interface implementation, so it can be called only through an
        /// INotifyPropertyChangedAmendment reference. It passes the event arguments unchanged to
        /// NotifyHelper.RaiseArgEvent together with this instance.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            NotifyHelper.RaiseArgEvent(this, e);
        }
    }
}
