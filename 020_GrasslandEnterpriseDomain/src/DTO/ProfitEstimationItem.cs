/*
 * Carries one line of a profit estimation, pairing the quantity sold with its unit price and unit
 * cost, together with document, salesperson, tax, serial and name details. A query model adds a
 * single flag to the shared query criteria.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Foundation.DTO;

using System;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    public class ProfitEstimationItem : GrasslandEntity
    {
        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public int ItemId { get; set; }

        [DataMember]
        public string ItemCode { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Quantity is a double while price and cost are decimals, so multiplying them needs an
        /// explicit cast, as StockUnit.Value does.
        /// </summary>
        [DataMember]
        public double QuantitySold { get; set; }

        [DataMember]
        public decimal UnitPrice { get; set; }

        [DataMember]
        public decimal UnitCost { get; set; }

        [DataMember]
        public string DocumentId { get; set; }

        [DataMember]
        public int? SalesPersonId { get; set; }

        [DataMember]
        public string SalesPerson { get; set; }

        [DataMember]
        public string TaxCode { get; set; }

        [DataMember]
        public string Serial { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    public class ProfitEstimationItemQueryModel : QueryModel
    {
        public bool GetProfitEstimationReport { get; set; }
    }
}
