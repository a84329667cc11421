/*
 * One line of a payment: an amount with due and balance values, a position, and a link to its
 * parent payment plus an optional purchase order or purchase invoice. LocalPaymentValue converts
 * the amount using the purchase order's currency rate.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations.Schema;
using Grassland.Declarative;
using System.ComponentModel.DataAnnotations;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [DataContract]
    public partial class PaymentLine : GrasslandStandardEntity, INotifyPropertyChangedAmendment
    {
        [DataMember]
        [UIHint(uiHint: "StringFormat", presentationLayer: null, controlParameters: new object[] { "Format", "F2" })]
        public decimal? PaymentValue { get; set; }
        [DataMember]
        public decimal? Due { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public int? No { get; set; }
        [DataMember]
        public int? Order { get; set; }
        [DataMember]
        public decimal? Balance { get; set; }
        /// <summary>
        /// A non-nullable key, so every line must belong to a payment, unlike the optional order
        /// and invoice links below.
        /// </summary>
        [DataMember]
        public int PaymentId { get; set; }
        [DataMember]
        public virtual Payment Payment { get; set; }

        [DataMember]
        public int? PurchaseOrderId { get; set; }
        [DataMember]
        public virtual PurchaseOrder PurchaseOrder { get; set; }

        [DataMember]
        public int? PurchaseInvoiceId { get; set; }
        [DataMember]
        public virtual PurchaseInvoice PurchaseInvoice { get; set; }

        /// <summary>
        /// Not mapped and recomputed on each read. With a loaded purchase order and a nonzero rate
        /// the amount is multiplied, for example PaymentValue 100 at rate 1.5 gives 150; with no
        /// order or rate 0 it returns 100 unchanged. A null PaymentValue gives null in both
        /// branches. PurchaseInvoice is not consulted.
        /// </summary>
        [NotMapped]
        public decimal? LocalPaymentValue
        {
            get
            {
                if (this.PurchaseOrder != null && this.PurchaseOrder.Currency.Rate != 0)
                {
                    return this.PaymentValue * this.PurchaseOrder.Currency.Rate;
                }
                else
                {
                    return this.PaymentValue;
                }
            }
        }

        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
