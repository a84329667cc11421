/*
 * Represents one line of a sales order as a serializable data-contract entity with item text,
 * price, quantity, discount, unit, an optional product link and the owning order's key and
 * reference. Total is computed on each read from Quantity and UnitValue rather than stored. It has
 * no DataMember attribute, so it stays out of the contract.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Grassland.Domain;
using Grassland.Declarative;

namespace Grassland.Enterprise.Domain
{
    [DataContract]
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    public partial class SalesOrderLine : GrasslandStandardEntity, ITaxable
    {
        [DataMember]
        public string Item
        {
            get;
            set;
        }

        [DataMember]
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// The attribute names Total because Total is derived from this value.
        /// </summary>
        [DataMember]
        [RaiseChanged(new string[] { "Total" })]
        public decimal? UnitValue
        {
            get;
            set;
        }

        /// <summary>
        /// Quantity is a double while UnitValue is a decimal, so Total has to convert between the
        /// two.
        /// </summary>
        [DataMember]
        [RaiseChanged(new string[] { "Total" })]
        public double? Quantity
        {
            get;
            set;
        }

        /// <summary>
        /// Discount plays no part in Total as computed below.
        /// </summary>
        [DataMember]
        public double? Discount
        {
            get;
            set;
        }

        [DataMember]
        public int? No
        {
            get;
            set;
        }

        [DataMember]
        public int? Order
        {
            get;
            set;
        }

        [DataMember]
        public string Unit
        {
            get;
            set;
        }

        [DataMember]
        public int? ProductId
        {
            get;
            set;
        }

        [DataMember]
        public Product Product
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

        /// <summary>
        /// Returns Quantity times UnitValue, for example 2.5 × 4.00 = 10.00. It is null when either
        /// input is null. The cast of a double to decimal throws OverflowException for values
        /// outside the decimal range.
        /// </summary>
        public decimal? Total
        {
            get
            {
                if (Quantity.HasValue && UnitValue.HasValue)
                {
                    return (decimal)Quantity.Value * UnitValue.Value;
                }

                return null;
            }
        }

        #region Taxable
        /// <summary>
        /// Tax charge code carried for the ITaxable role.
        /// </summary>
        [DataMember]
        public string TaxChargeCode
        {
            get;
            set;
        }
        #endregion
    }
}
