/*
 * Holds one string setting per document type (cash bill, invoice, sales bill, credit note,
 * purchase order) naming its default summary table, reached through the DefaultTables property of
 * the attributed root class.
 */
using Grassland.Declarative;

namespace Grassland.Enterprise.Common
{
    /// <summary>
    /// Marked with GrasslandConfigurations; groups the default summary table settings.
    /// </summary>
    [GrasslandConfigurations]
    public class TaxChargeDiscountConfiguration
    {
        public DefaultSummaryTableConfiguration DefaultTables { get; set; }

    }

    public class DefaultSummaryTableConfiguration
    {
        public string CashBillSummaryTable { get; set; }

        public string InvoiceSummaryTable { get; set; }

        public string SalesBillSummaryTable { get; set; }

        public string CreditNoteSummaryTable { get; set; }

        public string PurchaseOrderSummaryTable { get; set; }

    }
}
