/*
 * Carries one sales report row: a date, a document id and an amount.
 */
using System;

namespace Grassland.Enterprise.Domain.DTO
{
    public class SalesReportItem{
        public DateTime Date { get; set; }
        public String DocumentId { get; set; }

        public decimal Amount { get; set; }
    }
}
