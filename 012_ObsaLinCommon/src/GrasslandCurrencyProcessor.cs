/*
 * Converts document totals between local and foreign currency and works out invoice balances.
 * ProcessCurrency writes the converted amounts back into the GrasslandCurrency it is given, then
 * copies them into a CurrencyProcessResult that carries display formatting. RetrieveBalances
 * subtracts approved credit notes and counted payments from an invoice total, in local money and,
 * when the invoice has a foreign currency, in that currency. It converts foreign amounts through
 * stored rates.
 */
using Grassland.Enterprise.Domain;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ObsaLin.Common
{
    public class GrasslandCurrencyProcessor
    {
        public CurrencyProcessResult ProcessCurrency(decimal? documentTotal, GrasslandCurrency data, Currency currencyUsed)
        {
            var total = documentTotal.GetValueOrDefault();

            // Negative and near-zero totals are clamped to zero, so -5 or 0.00005 both store as 0.
            if (total < 0.0001M)
            {
                total = 0M;
            }

            // No currency means a local-only document: the foreign id is reset to 0, the marker
            // the rest of this file checks.
            if (currencyUsed == null)
            {
                data.Total = total;
                data.Symbol = null;
                data.ForeignCurrencyId = 0;
            }
            else
            {
                // Same currency as already stored: the stored Rate is kept rather than the
                // currency's current rate, so a foreign total of 100 at a stored rate of 1.5 gives
                // a local Total of 150.
                if (data.ForeignCurrencyId == currencyUsed.Id)
                {
                    data.ForeignTotal = total;
                    data.Symbol = currencyUsed.Symbol;
                    data.Total = total * data.Rate;
                }
                else
                {
                    // A new or changed currency takes the currency's present rate and records its
                    // id.
                    data.ForeignTotal = total;
                    data.ForeignCurrencyId = currencyUsed.Id;
                    data.Symbol = currencyUsed.Symbol;
                    data.Rate = currencyUsed.Rate;
                    data.Total = total * currencyUsed.Rate;
                }
            }

            // Without a currency the foreign amount and rate are reported as 0 and the format as
            // null, which makes ForeignCurrencyUsed false.
            return new CurrencyProcessResult()
            {
                LocalCurrency = data.Total,
                ForeignCurrency = currencyUsed == null ? 0M : data.ForeignTotal,
                ForeignCurrencyFormat = currencyUsed == null ? null : currencyUsed.NumberFormat,
                Rate = currencyUsed == null ? 0M : data.Rate
            };
        }

        public InvoicePaymentProcessResult RetrieveBalances(Invoice invoice, Currency currencyUsed = null)
        {
            var ipc = new InvoicePaymentProcessResult();

            var creditNotes = invoice.CreditNotes;
            Func<CreditNote, bool> selectorPredicated = (y => y.Status == CreditNoteStatus.Approved 
                                                        && !y.Audit.Deleted);

            // Only credit notes that are approved and not deleted count, and only receipts whose
            // status is the enum's default value.
            var invoiceTotal = invoice.Currency.Total;
            var creditNotesTotal = creditNotes.Where(selectorPredicated).Sum(y => y.Currency.Total);

            // A payment on a receipt with no foreign currency is taken as local; otherwise it is
            // multiplied by that receipt's rate.
            var payments = invoice.ReceiptLines.Where(y => y.Receipt.Status == default(ReceiptStatus)).Sum(x => x.Receipt.Currency.ForeignCurrencyId == 0 ? x.PaymentValue.GetValueOrDefault() : x.PaymentValue.GetValueOrDefault() * x.Receipt.Currency.Rate);

            // Example: invoice 200, credit notes 20, payments 50 gives a local balance of 130.
            ipc.LocalBalance = invoiceTotal - creditNotesTotal - payments;

            if (invoice.Currency.ForeignCurrencyId != 0)
            {
                var foreignCurrencyId = invoice.Currency.ForeignCurrencyId;
                var invoiceTotalOrig = invoice.Currency.ForeignTotal;
                var invoiceRate = invoice.Currency.Rate;
                // Every deduction is brought to local money and then divided by the invoice rate.
                // Example: invoice foreign total 100 at rate 2, and a local payment of 50, give 25
                // paid and a foreign balance of 75.
                var creditNotesTotalOrig = invoice.CreditNotes.Where(y => y.Status == CreditNoteStatus.Approved
                                                                    && !y.Audit.Deleted).Sum(x => x.Currency.ForeignCurrencyId != 0 ? x.Currency.ForeignTotal * x.Currency.Rate / invoiceRate : x.Currency.Total / invoiceRate);
                var paymentsOrig = invoice.ReceiptLines.Where(y => y.Receipt.Status == default(ReceiptStatus)).Sum(x => x.Receipt.Currency.ForeignCurrencyId == 0 ? x.PaymentValue.GetValueOrDefault() / invoiceRate : x.PaymentValue.GetValueOrDefault() * x.Receipt.Currency.Rate / invoiceRate);

                ipc.ForeignBalance = invoiceTotalOrig - creditNotesTotalOrig - paymentsOrig;
                // ForeignBalance and the id stay unset when the invoice is local only.
                ipc.ForeignCurrencyFormat = currencyUsed == null ? null : currencyUsed.NumberFormat;
                ipc.ForeignCurrencyId = foreignCurrencyId;
            }

            return ipc;
        }
    }

    /// <summary>
    /// Display view of a ProcessCurrency result; the text properties format the stored numbers on
    /// each read.
    /// </summary>
    public class CurrencyProcessResult
    {
        public NumberFormatInfo ForeignCurrencyFormat
        {
            set;
            get;
        }

        /// <summary>
        /// Foreign mode is signalled only by a format being present.
        /// </summary>
        public bool ForeignCurrencyUsed
        {
            get
            {
                return ForeignCurrencyFormat != null ? true : false;
            }
        }

        public decimal LocalCurrency
        {
            set;
            get;
        }
        public string LocalCurrencyText
        {
            get
            {
                return LocalCurrency.ToString("c");
            }
        }
        public decimal ForeignCurrency
        {
            set;
            get;
        }
        public string ForeignCurrencyText
        {
            get
            {
                if (this.ForeignCurrencyFormat == null)
                {
                    return null;
                }
                return this.ForeignCurrency.ToString("c", this.ForeignCurrencyFormat);
            }
        }
        public decimal Rate
        {
            set;
            get;
        }
        public string ExchangedLocalCurrency
        {
            get
            {
                // The rate is printed with four decimals in the current culture's currency style.
                return this.Rate.ToString("c4");
            }
        }
        public string OneForeignCurrency
        {
            get
            {
                if (this.ForeignCurrencyFormat == null)
                {
                    return null;
                }
                // Formats one unit of the foreign currency in its own format, or null in local
                // mode.
                return 1.ToString("c", this.ForeignCurrencyFormat);
            }
        }
    }

    /// <summary>
    /// Balances from RetrieveBalances; the foreign fields are filled only for invoices with a
    /// foreign currency.
    /// </summary>
    public class InvoicePaymentProcessResult
    {
        public decimal? ForeignBalance { get; set; }
        public decimal? LocalBalance { get; set; }
        public NumberFormatInfo ForeignCurrencyFormat { get; set; }
        public int ForeignCurrencyId { set; get; }
    }
}
