/*
 * Holds one stock row for a raw material, with the same properties as FinishedGoodStockItem:
 * product, item code, name, unit, cost, quantity, store and currency details, each a DataMember.
 * The two classes share only the GrasslandStandardEntity base, so a change made to one is not
 * carried into the other.
 */
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain.DTO
{
    [DataContract]
    [AutoDataContract]
    public class RawMaterialStockItem : GrasslandStandardEntity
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
        /// UnitCost, Quantity and StoreId may be null. Quantity is a double and UnitCost a decimal,
        /// so combining them needs an explicit cast.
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
