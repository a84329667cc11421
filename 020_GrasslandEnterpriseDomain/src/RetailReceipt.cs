/*
 * Holds one payment made against a sales bill: the payment method as both an id and an object, a
 * free-text detail, an amount, and an optional link to a cash bill. It inherits from
 * GrasslandAuditable. PaymentMethodName is a read-only convenience value derived from the
 * PaymentMethod object, and it has no DataMember attribute.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract,AutoNotifyPropertyChanged]
    public class RetailReceipt : GrasslandAuditable
    {
        /// <summary>
        /// 付款方式的Id
        /// </summary>
        [DataMember]
        public int PaymentMethodId { set; get; }

        /// <summary>
        /// 付款方式对象
        /// </summary>
        [DataMember]
        public virtual PaymentMethod PaymentMethod { set; get; }

        /// <summary>
        /// Gives the name of the payment method object only when that object has been set or
        /// loaded; PaymentMethodId alone is not used.
        /// </summary>
        public string PaymentMethodName
        {
            get
            {
                // A null PaymentMethod yields an empty string instead of a NullReferenceException,
                // so display code can bind to this without checks.
                if (PaymentMethod != null)
                    return PaymentMethod.Name;
                return string.Empty;
            }
        }

        /// <summary>
        /// 付款方式的细节描述
        /// </summary>
        [DataMember]
        public string PaymentDetail { set; get; }

        /// <summary>
        /// 金额
        /// </summary>
        [DataMember]
        public decimal UnitValue { set; get; }

        /// <summary>
        /// 对应收银收据的Id
        /// </summary>
        [DataMember]
        public int? CashBillId { set; get; }

        /// <summary>
        /// 收银收据对象
        /// </summary>
        [DataMember]
        public virtual CashBill CashBill { set; get; }

        /// <summary>
        /// 销售单据的对象
        /// </summary>
        [DataMember]
        public virtual SalesBill SalesBill { set; get; }
    }
}
