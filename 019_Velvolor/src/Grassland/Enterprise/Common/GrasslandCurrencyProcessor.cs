/*
 * Works out document currency amounts without any fields of its own. ProcessCurrency writes a
 * document total into a GrasslandCurrency record in one of three modes and returns the figures.
 * The RetrieveBalance overloads read those records back to get the local and foreign balances
 * outstanding. They do this for invoices, credit notes, purchase orders and purchase invoices,
 * counting only receipt or payment lines whose parent has Paid status. Each foreign payment is
 * turned into the document's own foreign currency through the two rates.
 */
using Grassland.Enterprise.Domain;
using System.Collections.Generic;
using System.Linq;

namespace Grassland.Enterprise.Common
{
    public class GrasslandCurrencyProcessor
    {
        /// <summary>
        /// Process invoice total to GrasslandCurrency (Order matters).
        /// Return Invoice total in local currency and foreign currency
        /// </summary>
        public CurrencyProcessResult ProcessCurrency(
            decimal? documentTotal,
            GrasslandCurrency data,
            Currency currencyUsed)
        {
            // A null record is replaced by a new one, so the result's Currency is never null. A
            // non-null record is changed in place.
            if (data == null) data = new GrasslandCurrency();

            var docTotal = documentTotal ?? 0;
            // Anything below 0.0001 becomes 0, negatives included: -5 gives 0, and 0.00005 gives
            // 0.
            if (docTotal < 0.0001m) docTotal = 0; // Any abuse of rouding

            // With no currency, only Total is set and ForeignCurrencyId is reset to 0, which
            // RetrieveBalance reads as "no foreign part". ForeignTotal and Rate keep their old
            // values but are reported as 0 below.
            if (currencyUsed == null)
            {
                // Invariant mode
                data.Total = docTotal;
                data.Symbol = null;
                data.ForeignCurrencyId = 0;
            }
            else
            {
                // Same currency as stored, so the stored Rate is kept instead of the currency's
                // current rate. With a stored rate of 4.2, a current rate of 4.5 and a total of
                // 100, Total is 420.
                if (data.ForeignCurrencyId == currencyUsed.Id)
                {
                    // Return to function of local mode
                    data.ForeignTotal = docTotal;
                    data.Symbol = currencyUsed.Symbol;
                    data.Total = docTotal * data.Rate;
                }
                else
                {
                    // Entering alien country
                    data.ForeignTotal = docTotal;
                    // New or changed currency: the record takes the currency's current rate. A
                    // total of 100 at rate 4.5 gives ForeignTotal 100 and Total 450.
                    data.ForeignCurrencyId = currencyUsed.Id;
                    data.Symbol = currencyUsed.Symbol;
                    data.Rate = currencyUsed.Rate;
                    data.Total = docTotal * currencyUsed.Rate;
                }
            }

            // In local-only mode the foreign total, format and rate come back as 0 or null,
            // whatever the record still holds.
            return new CurrencyProcessResult
            {
                LocalCurrency = data.Total,
                ForeignCurrency = (currencyUsed == null) ? 0 : data.ForeignTotal,
                ForeignCurrencyFormat = (currencyUsed == null) ? null : currencyUsed.NumberFormat,
                Rate = (currencyUsed == null) ? 0 : data.Rate,
                Currency = data
            };
        }

        /// <summary>
        /// Only receipts with Paid status count toward payment. The local balance is the local
        /// total minus local payments, and it can go negative when a document is overpaid.
        /// </summary>
        public InvoicePaymentProcessResult RetrieveBalance(Invoice invoice, Currency currencyUsed = null)
        {
            // Foreign fields stay at their defaults when the invoice has no foreign currency id.
            var result = new InvoicePaymentProcessResult();

            var localInv = invoice.Currency.Total;
            var localPay = invoice.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(x => x.LocalPaymentValue);

            result.LocalBalance = localInv - localPay;

            // A nonzero id means ProcessCurrency last ran with a currency for this invoice.
            if (invoice.Currency.ForeignCurrencyId != 0)
            {
                var id = invoice.Currency.ForeignCurrencyId;
                var invRate = invoice.Currency.Rate;

                var foreignInv = invoice.Currency.ForeignTotal;

                var foreignPay = invoice.ReceiptLines.Where(y => y.Receipt.Status == ReceiptStatus.Paid).Sum(
                    x =>
                    {
                        // A local-only receipt is divided by the invoice rate. A foreign receipt
                        // goes to local through its own rate, then to the invoice currency, and a
                        // missing PaymentValue counts as 0. At invoice rate 4, a receipt of 50 at
                        // rate 2 gives 100 local and 25 foreign.
                        if (x.Receipt.Currency.ForeignCurrencyId == 0)
                            return x.LocalPaymentValue / invRate;
                        else
                            // Transform to currency view
                            return x.PaymentValue.GetValueOrDefault() * x.Receipt.Currency.Rate / invRate;
                    });

                // With a foreign total of 100 and 25 paid in the invoice currency, the balance is
                // 75.
                result.ForeignBalance = foreignInv - foreignPay;
                // The format is filled only when the caller passes a currency, but the id is
                // always copied.
                if (currencyUsed != null)
                {
                    result.ForeignCurrencyFormat = currencyUsed.NumberFormat;
                }
                result.ForeignCurrencyId = id;
            }

            return result;
        }

        /// <summary>
        /// Same rules as the invoice balance, applied to credit note receipts. A receipt enters a
        /// credit note's line at the note's negated balance, so its payments are negative and are
        /// added to the total: a note of 100 with -30 used has 70 left.
        /// </summary>
        public CreditNotePaymentProcessResult RetrieveBalance(CreditNote creditNote, Currency currencyUsed = null)
        {
            var result = new CreditNotePaymentProcessResult();

            var localInv = creditNote.Currency.Total;
            var localPay = creditNote.ReceiptLines
                .Where(y => y.Receipt.Status == ReceiptStatus.Paid)
                .Sum(x => x.LocalPaymentValue);

            result.LocalBalance = localInv + localPay;

            if (creditNote.Currency.ForeignCurrencyId != 0)
            {
                var id = creditNote.Currency.ForeignCurrencyId;
                var creditNoteRate = creditNote.Currency.Rate;

                var foreignInv = creditNote.Currency.ForeignTotal;

                var foreignPay = creditNote.ReceiptLines
                    .Where(y => y.Receipt.Status == ReceiptStatus.Paid)
                    .Sum(
                    x =>
                    {
                        // Each line is converted into the credit note's currency just as invoice
                        // receipts are, with the sign kept.
                        if (x.Receipt.Currency.ForeignCurrencyId == 0)
                            return x.LocalPaymentValue / creditNoteRate;
                        else
                            // Transform to currency view
                            return x.PaymentValue.GetValueOrDefault() * x.Receipt.Currency.Rate / creditNoteRate;
                    });

                // Added, not subtracted, as with the local balance above. A foreign total of 100
                // with -30 used leaves 70.
                result.ForeignBalance = foreignInv + foreignPay;
                if (currencyUsed != null)
                {
                    result.ForeignCurrencyFormat = currencyUsed.NumberFormat;
                }
                result.ForeignCurrencyId = id;
            }

            return result;
        }

        /// <summary>
        /// Same rules applied to purchase orders, but using payment lines with Paid payment
        /// status.
        /// </summary>
        public PurchaseOrderPaymentProcessResult RetrieveBalance(PurchaseOrder purchaseOrder, Currency currencyUsed = null)
        {
            var result = new PurchaseOrderPaymentProcessResult();

            var localInv = purchaseOrder.Currency.Total;
            // Payment lines count only when their Payment has Paid status. Receipt status plays no
            // part here.
            var localPay = purchaseOrder.PaymentLines.Where(y => y.Payment.Status == PaymentStatus.Paid).Sum(x => x.LocalPaymentValue);

            result.LocalBalance = localInv - localPay;

            if (purchaseOrder.Currency.ForeignCurrencyId != 0)
            {
                var id = purchaseOrder.Currency.ForeignCurrencyId;
                var poRate = purchaseOrder.Currency.Rate;

                var foreignInv = purchaseOrder.Currency.ForeignTotal;

                var foreignPay = purchaseOrder.PaymentLines.Where(y => y.Payment.Status == PaymentStatus.Paid).Sum(
                    x =>
                    {
                        // Conversion follows the invoice rule, with the purchase order rate as the
                        // divisor. At poRate 4, a payment of 40 at rate 1 gives 10.
                        if (x.Payment.Currency.ForeignCurrencyId == 0)
                            return x.LocalPaymentValue / poRate;
                        else
                            // Transform to currency view
                            return x.PaymentValue.GetValueOrDefault() * x.Payment.Currency.Rate / poRate;
                    });

                result.ForeignBalance = foreignInv - foreignPay;
                if (currencyUsed != null)
                {
                    result.ForeignCurrencyFormat = currencyUsed.NumberFormat;
                }
                result.ForeignCurrencyId = id;
            }

            return result;
        }

        /// <summary>
        /// Same steps as the purchase order overload: the local total minus Paid payment lines, and
        /// a foreign balance in the purchase invoice's own rate when it has a foreign currency id.
        /// </summary>
        public PurchaseInvoicePaymentProcessResult RetrieveBalance(PurchaseInvoice purchaseInvoice, Currency currencyUsed = null)
        {
            var result = new PurchaseInvoicePaymentProcessResult();

            var localInv = purchaseInvoice.Currency.Total;
            var localPay = purchaseInvoice.PaymentLines.Where(y => y.Payment.Status == PaymentStatus.Paid).Sum(x => x.LocalPaymentValue);

            result.LocalBalance = localInv - localPay;

            if (purchaseInvoice.Currency.ForeignCurrencyId != 0)
            {
                var id = purchaseInvoice.Currency.ForeignCurrencyId;
                var poRate = purchaseInvoice.Currency.Rate;

                var foreignInv = purchaseInvoice.Currency.ForeignTotal;

                var foreignPay = purchaseInvoice.PaymentLines.Where(y => y.Payment.Status == PaymentStatus.Paid).Sum(
                    x =>
                    {
                        // A local-only payment is divided by the purchase invoice rate. A foreign
                        // one goes through its own rate first.
                        if (x.Payment.Currency.ForeignCurrencyId == 0)
                            return x.LocalPaymentValue / poRate;
                        else
                            // Transform to currency view
                            return x.PaymentValue.GetValueOrDefault() * x.Payment.Currency.Rate / poRate;
                    });

                // The balance goes negative when Paid payments exceed the foreign total.
                result.ForeignBalance = foreignInv - foreignPay;
                if (currencyUsed != null)
                {
                    result.ForeignCurrencyFormat = currencyUsed.NumberFormat;
                }
                result.ForeignCurrencyId = id;
            }

            return result;
        }
    }
}
