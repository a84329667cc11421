/*
 * Records one payment received against a cash bill: the payment method, the payment form details
 * such as a POST or GET address, the amount and the owning bill. PaymentMethodName gives the
 * method's name and yields an empty string when the PaymentMethod navigation is null, so callers
 * need no null check.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// 账单收款信息
    /// </summary>
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    public class CashBillReceipt : GrasslandAuditable
    {

        /// <summary>
        /// 支付类别
        /// </summary>
        [DataMember] 
        public int PaymentMethodId { get;  set; }

        [DataMember]
        public virtual PaymentMethod PaymentMethod { get; set; }

        /// <summary>
        /// 支付表单,比如POST或者GET地址
        /// </summary>
        [DataMember]
        public string PaymentDetail { get;  set; }

        /// <summary>
        /// The amount received; it is non-nullable, so it reads as zero when never set.
        /// </summary>
        [DataMember]
        public decimal UnitValue { get;  set; }

        [DataMember]
        public int CashBillId { get; set; }

        [DataMember]
        public virtual CashBill CashBill { get; set; }

        public string PaymentMethodName
        {
            get
            {
                return PaymentMethod != null ? PaymentMethod.Name : string.Empty;
            }
        }

    }
}
