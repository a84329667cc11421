/*
 * Holds one stock row for a finished good: the product id, item code, name, unit, unit cost and
 * quantity, the store that holds it, and currency details. Every property is a DataMember of a
 * data contract. There is no logic here, so callers fill the properties and read them back.
 */
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain.DTO
{
    [DataContract]
    [AutoDataContract]
    public class FinishedGoodStockItem : GrasslandStandardEntity
    {
        #region Properties

        [DataMember]
        public int ProductId
        {
            get; set;
        }

        [DataMember]
        public string ItemCode
        {
            get; set;
        }

        [DataMember]
        public string Name
        {
            get; set;
        }

        [DataMember]
        public string Unit
        {
            get; set;
        }

        /// <summary>
        /// UnitCost, Quantity and StoreId are nullable, so check HasValue before using them.
        /// Quantity is a double and UnitCost a decimal, so multiplying them needs an explicit cast.
        /// </summary>
        [DataMember]
        public decimal? UnitCost
        {
            get; set;
        }

        [DataMember]
        public double? Quantity
        {
            get; set;
        }

        [DataMember]
        public int? StoreId
        {
            get; set;
        }

        [DataMember]
        public string StoreName
        {
            get; set;
        }

        [DataMember]
        public string CurrencySymbol
        {
            get; set;
        }


        [DataMember]
        public decimal CurrencyValue
        {
            get; set;
        }

        [DataMember]
        public decimal CurrencyRate
        {
            get; set;
        }

        #endregion
    }
}
