/*
 * Holds the foreign and local balances left on a purchase order payment, plus the foreign
 * currency's id and number format.
 */
using System.Globalization;

namespace Grassland.Enterprise.Common
{
    public class PurchaseOrderPaymentProcessResult
    {
        public decimal? ForeignBalance { get; set; }

        public decimal? LocalBalance { get; set; }
        public NumberFormatInfo ForeignCurrencyFormat { get; set; }

        public int ForeignCurrencyId { get; set; }
    }
}
