/*
 * Carries one row of a back-order report: the invoice with its id, text and date, an optional
 * customer and product, the item code and description, and the ordered and back-ordered quantities
 * as doubles.
 */
using System;

namespace Grassland.Enterprise.Domain.DTO
{
    public class BackOrderReportItem
    {
        public int? CustomerId { get; set; }
        public string CustomerName { get; set; }

        public DateTime InvoiceDate { get; set; }
        public int InvoiceId { get; set; }
        public string Invoice { get; set; }
        public int? ProductId { get; set; }
        public string ItemCode { get; set; }
        public string Description { get; set; }
        public double QuantityBackOrder { get; set; }
        public double QuantityOrdered { get; set; }
    }
}
