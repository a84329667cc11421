/*
 * Tests report summaries and currency conversion in Grassland.Enterprise.Common.
 * ReportSummaryProcessor gets a fixed three-step tax chain and two lines, then is asked for
 * invoice, sales order, receipt and payment summaries; the tests check names, formatted totals and
 * which line is final. GrasslandCurrencyProcessor is checked for the balance of a partly paid
 * foreign invoice and for the choice between a stored and a new exchange rate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Xunit;

namespace Grassland.Enterprise.Common.Tests
{
    public class ReportSummaryProcessorTests
    {
        public ReportSummaryProcessorTests()
        {
            // Totals are formatted with the current culture; fixing it to en-US keeps the dollar
            // texts the same on every machine.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        /// <summary>Subtotal, 6% tax on the SR lines only, then the grand total.</summary>
        private static ReportSummaryProcessor processor()
        {
            // Each process gets the running total, the taxable lines, the items already computed
            // and the manual inputs. The grand line adds items 0 and 1 by position, so the order
            // of this list matters.
            var taxes = new GrasslandTaxChargeProcessor
            {
                TaxChargeCalculationProcesses = new List<TaxChargeSettingProcess>
                {
                    new TaxChargeSettingProcess { Name = "Subtotal", Process = (total, lines, existing, input) => total },
                    new TaxChargeSettingProcess { Name = "SR 6%", Code = "SR", VariableName = "SR", Process = (total, lines, existing, input) => lines.Sum(x => x.Total) * 0.06m },
                    new TaxChargeSettingProcess { Name = "Total", Grand = true, Process = (total, lines, existing, input) => existing[0].Total + existing[1].Total },
                }
            };
            return new ReportSummaryProcessor(taxes, null);
        }

        private static List<ITaxable> lines()
        {
            // 150 in all, of which only the 100 line has code SR, so the tax comes to 6.
            return new List<ITaxable>
            {
                new InvoiceLine { Quantity = 1, UnitValue = 100m, TaxChargeCode = "SR" },
                new InvoiceLine { Quantity = 1, UnitValue = 50m, TaxChargeCode = "ZR" }
            };
        }

        [Fact]
        public void GetSummary_GivesTaxLinesAndWithADepositTheAmountDue()
        {
            // Subtotal 150, plus 6% of the SR line only, which is 6, gives a total of 156.
            var plain = processor().GetSummary(0, lines());
            Assert.Equal(new[] { "Subtotal: $150.00", "SR 6%: $6.00", "Total: $156.00" }, plain.Select(x => x.Name + ": " + x.TotalText));
            Assert.Equal("SR", plain[1].TaxCode);
            Assert.True(plain.Last().FinalAmount);

            // A deposit of 56 adds Deposit Paid and Due lines: 156 - 56 = 100, and only Due is
            // marked final.
            var withDeposit = processor().GetSummary(0, lines(), deposit: 56m);
            Assert.Equal(new[] { "Subtotal", "SR 6%", "Total", "Deposit Paid", "Due" }, withDeposit.Select(x => x.Name));
            Assert.Equal("$100.00", withDeposit.Last().TotalText);
            Assert.Equal(new[] { "Due" }, withDeposit.Where(x => x.FinalAmount).Select(x => x.Name));
        }

        [Fact]
        public void GetSalesOrderSummary_TakesTheReceiptsAsDepositAndLeavesTheBalance()
        {
            // The two receipts add up to a deposit of 100.
            var receipts = new[] { new SalesOrderReceipt { UnitValue = 80m }, new SalesOrderReceipt { UnitValue = 20m } };

            var items = processor().GetSalesOrderSummary(0, lines(), receipts);

            // The balance is the total of 156 less the 100 deposit, which is 56; here the Deposit
            // line, not the balance, is the one marked final.
            Assert.Equal("Deposit: $100.00", items[3].Name + ": " + items[3].TotalText);
            Assert.Equal("Balance: $56.00", items[4].Name + ": " + items[4].TotalText);
            Assert.Equal(new[] { "Deposit" }, items.Where(x => x.FinalAmount).Select(x => x.Name));
        }

        [Fact]
        public void GetReceiptSummary_AddsABalanceLineOnlyWhileSomethingIsOwed()
        {
            // The total sums the payments, 30 + 10 = 40; the balance line shows the 20 still owed
            // and appears only because it is above zero.
            var owing = processor().GetReceiptSummary(0, new[] { new ReceiptLine { PaymentValue = 30m, Balance = 20m }, new ReceiptLine { PaymentValue = 10m, Balance = 0m } });
            Assert.Equal(new[] { "Total: $40.00", "Balance: $20.00" }, owing.Select(x => x.Name + ": " + x.TotalText));

            // A payment with nothing owed leaves only the Total line.
            var settled = processor().GetPaymentSummary(0, new[] { new PaymentLine { PaymentValue = 30m, Balance = 0m } });
            Assert.Equal("Total", settled.Single().Name);
        }
    }

    public class CurrencyProcessorTests
    {
        /// <summary>
        /// A receipt with ForeignCurrencyId 0 is counted at its face value in the balances below.
        /// </summary>
        private static Receipt receipt(ReceiptStatus status, int currencyId, decimal rate)
        {
            return new Receipt { Status = status, Currency = new GrasslandCurrency { ForeignCurrencyId = currencyId, Rate = rate } };
        }

        private static Invoice invoice(decimal rate)
        {
            // 100 in currency 2 at 4.2 is 420 locally.
            var invoice = new Invoice { Currency = new GrasslandCurrency { Total = 420m, ForeignTotal = 100m, Rate = rate, ForeignCurrencyId = 2 } };
            invoice.ReceiptLines.Add(new ReceiptLine { PaymentValue = 210m, Receipt = receipt(ReceiptStatus.Paid, 0, 0m) });
            invoice.ReceiptLines.Add(new ReceiptLine { PaymentValue = 20m, Receipt = receipt(ReceiptStatus.Paid, 2, 2.1m) });
            // The canceled receipt of 100 is left out; counting it would give 68 instead of 168.
            invoice.ReceiptLines.Add(new ReceiptLine { PaymentValue = 100m, Receipt = receipt(ReceiptStatus.Canceled, 0, 0m) });
            return invoice;
        }

        [Fact]
        public void RetrieveBalance_OfAnInvoicePaidInPartCountsPaidReceiptsAtTheInvoiceRate()
        {
            var result = new GrasslandCurrencyProcessor().RetrieveBalance(invoice(4.2m));

            // 420 - 210 - 20 x 2.1; in the invoice's currency 100 - 210 / 4.2 - 20 x 2.1 / 4.2.
            Assert.Equal(168m, result.LocalBalance);
            Assert.Equal(40m, result.ForeignBalance);
            Assert.Equal(2, result.ForeignCurrencyId);
        }

        [Fact]
        public void RetrieveBalance_FailsOnAForeignInvoiceWithoutARate()
        {
            // A foreign invoice with rate 0 is expected to throw DivideByZeroException, because
            // converting to the invoice's currency divides by its rate.
            Assert.Throws<DivideByZeroException>(() => new GrasslandCurrencyProcessor().RetrieveBalance(invoice(0m)));
        }

        private static Currency currency(int id, decimal rate)
        {
            // The currency format is stored as the XML form of a NumberFormatInfo, here the en-US
            // one, so the foreign text comes out as $100.00.
            var format = new StringWriter();
            new XmlSerializer(typeof(NumberFormatInfo)).Serialize(format, new CultureInfo("en-US").NumberFormat);
            return new Currency { Id = id, Rate = rate, Symbol = "$", CurrencyFormat = format.ToString() };
        }

        [Fact]
        public void ProcessCurrency_KeepsTheStoredRateForTheSameCurrencyAndTakesTheNewOnesRateOtherwise()
        {
            var processor = new GrasslandCurrencyProcessor();
            var stored = new GrasslandCurrency { ForeignCurrencyId = 2, Rate = 4.2m };
            // Currency 2 matches the stored one, so the stored 4.2 wins over the new 4.5: 100
            // becomes 420.
            var sameCurrency = processor.ProcessCurrency(100m, stored, currency(2, 4.5m));
            Assert.Equal(420m, sameCurrency.LocalCurrency);
            Assert.Equal("$100.00", sameCurrency.ForeignCurrencyText);
            // A different currency, 3, brings its own rate: 100 × 4.5 = 450.
            Assert.Equal(450m, processor.ProcessCurrency(100m, stored, currency(3, 4.5m)).LocalCurrency);

            // With no currency the result is local: the amount -5 gives 0, and the foreign
            // currency Id is 0.
            var local = processor.ProcessCurrency(-5m, stored, null);
            Assert.Equal(0m, local.LocalCurrency);
            Assert.Equal(0, local.Currency.ForeignCurrencyId);
        }
    }
}
