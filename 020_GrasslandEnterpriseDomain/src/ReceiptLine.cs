/*
 * Represents one line of a receipt, tying part of the payment to an invoice or a credit note
 * through optional foreign keys. It carries the paid value, the amount due, the remaining balance
 * and ordering numbers. LocalPaymentValue is computed on each read from the parent receipt's
 * currency rate and is never stored.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [DataContract]
    public class ReceiptLine : GrasslandStandardEntity
    {
        #region Data Members

        [DataMember]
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

        [DataMember]
        public int ReceiptId { get; set; }

        [DataMember]
        public virtual Receipt Receipt { get; set; }

        [DataMember]
        public int? InvoiceId { get; set; }

        [DataMember]
        public virtual Invoice Invoice { get; set; }

        [DataMember]
        public int? CreditNoteId { get; set; }

        [DataMember]
        public CreditNote CreditNote { get; set; }
        #endregion

        #region Virtual Property
        /// <summary>
        /// Not mapped, so it is recomputed from PaymentValue and the receipt rate every time it is
        /// read.
        /// </summary>
        [NotMapped]
        public decimal? LocalPaymentValue
        {
            get
            {
                // Multiplies by the rate only when the parent receipt is loaded and the rate is
                // non-zero. For example, PaymentValue 100 with Rate 1.5 gives 150. With a zero
                // rate or no Receipt, PaymentValue is returned unchanged, and a null PaymentValue
                // yields null.
                if (this.Receipt != null && this.Receipt.Currency.Rate != 0)
                    return this.PaymentValue * this.Receipt.Currency.Rate;
                else
                    return this.PaymentValue;
            }
        }
        #endregion
    }
}
