/*
 * Carries one line of an inventory sales report: the item, the document and date, the customer,
 * the unit, the quantity invoiced and the unit price. Salesperson, commission rate and branch are
 * nullable, so a line may have none of them. The class only stores values and computes nothing
 * itself.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using System;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [DataContract]
    [AutoDataContract]
    public class InventorySalesReportItem : GrasslandEntity
    {
        [DataMember]
        public int ItemId { get; set; }

        [DataMember]
        public string ItemCode { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string DocumentId { get; set; }


        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        [DataMember]
        public string Unit { get; set; }

        [DataMember]
        public double QuantityInvoiced { get; set; }

        [DataMember]
        public decimal UnitPrice { get; set; }

        [DataMember]
        public int? SalesPersonId { get; set; }

        [DataMember]
        public string SalesPerson { get; set; }

        [DataMember]
        public decimal? CommissionRate { get; set; }

        /// <summary>
        /// ProductType is stored beside both TotalService and TotalPhysical, so a reader can see
        /// each line's type along with both totals.
        /// </summary>
        [DataMember]
        public ProductType ProductType { get; set; }

        /// <summary>
        /// TotalService and TotalPhysical are stored values; nothing in this class works them out
        /// from QuantityInvoiced or UnitPrice.
        /// </summary>
        [DataMember]
        public double TotalService { get; set; }

        [DataMember]
        public double TotalPhysical { get; set; }
        [DataMember]
        public int? BranchId { get; set; }
    }
}
