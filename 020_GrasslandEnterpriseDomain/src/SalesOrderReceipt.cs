/*
 * Records one payment received against a sales order: the payment method key and reference,
 * free-text detail, the amount and the owning order. PaymentMethodName turns the method reference
 * into display text without needing a null check at the call site.
 */
using System;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
    [DataContract]
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    public partial class SalesOrderReceipt : GrasslandAuditable
    {
        #region Spec Props

        [DataMember]
        public int PaymentMethodId
        {
            get;
            set;
        }

        [DataMember]
        public virtual PaymentMethod PaymentMethod
        {
            get;
            set;
        }

        [DataMember]
        public string PaymentDetail
        {
            get;
            set;
        }

        /// <summary>
        /// Non-nullable, so an unset amount reads as zero rather than null.
        /// </summary>
        [DataMember]
        public decimal UnitValue
        {
            get;
            set;
        }

        [DataMember]
        public int SalesOrderId
        {
            get;
            set;
        }

        [DataMember]
        public SalesOrder SalesOrder
        {
            get;
            set;
        }

        #endregion

        #region Projected Properties

        /// <summary>
        /// Reads the name through the PaymentMethod reference and yields an empty string when that
        /// reference is not set.
        /// </summary>
        public string PaymentMethodName
        {
            get
            {
                if (PaymentMethod != null)
                    return PaymentMethod.Name;
                return String.Empty;
            }
        }



        #endregion
    }
}
