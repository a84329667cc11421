/*
 * Checks how AccountingIntegration turns invoices and receipts into QIF text. Each test builds an
 * integration with fixed accounts and feeds documents through ProcessInvoices and ProcessReceipts.
 * It then reads the text back, either as one string or as one string per account. The expected
 * strings spell out the register layout: an account header, a Bank type line, then one record per
 * posting, each ended by a caret.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Business;
using Grassland.Enterprise.Business.Accounting;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Xunit;

namespace Grassland.Enterprise.Business.Tests
{
    public class AccountingIntegrationTests
    {
        /// <summary>
        /// Every document carries this one day, so the D lines of the expected text are constant
        /// and written month first.
        /// </summary>
        private static readonly DateTime day = new DateTime(2016, 3, 5);

        private static AccountingIntegration integration(bool split)
        {
            // split picks between separate postings for the subtotal and each tax line, and one
            // posting that carries the tax as splits. Receipts whose payment method is PayloadId 7
            // post to Cash, and the rest post to ReceiptDebit. Tax lines go to the account whose
            // Payload equals their tax code.
            return new AccountingIntegration
            {
                SplitTransaction = split,
                InvoiceDebit = new Account { Name = "Assets:Accounts Receivable", Type = AccountType.Others },
                InvoiceCredit = new Account { Name = "Sales and CoGS:Sales", Type = AccountType.Others },
                // The receipt's credit account is the invoices' debit account under another object.
                ReceiptCredit = new Account { Name = "Assets:Accounts Receivable", Type = AccountType.Customer },
                ReceiptDebit = new Account { Name = "Assets:Checking Account", Type = AccountType.Others },
                PaymentMethodAccount = new List<Account> { new Account { Name = "Assets:Cash", PayloadId = 7 } },
                TaxAccounts = new List<Account> { new Account { Name = "Liabilities:GST", Type = AccountType.Supplier, Payload = "SR" } },
            };
        }

        private static Invoice invoice(string id, decimal total, decimal tax, InvoiceStatus status = InvoiceStatus.Open)
        {
            var invoice = new Invoice { CustomerName = "Ace", Date = day, Status = status, Currency = new GrasslandCurrency { Total = total } };
            invoice.Document.DocumentId = id;
            // The subtotal is the total less tax, for example 106 - 6 = 100; the tax line has code
            // SR, which matches the GST account's Payload.
            invoice.Summary = new List<TaxChargeItem> { new TaxChargeItem { Name = "Subtotal", Total = total - tax }, new TaxChargeItem { Name = "SR 6%", TaxCode = "SR", Total = tax } };
            return invoice;
        }

        private static Receipt receipt(string id, decimal total, int? paymentMethod)
        {
            var receipt = new Receipt { CustomerName = "Ace", Date = day, Status = ReceiptStatus.Paid, PaymentMethodId = paymentMethod, Currency = new GrasslandCurrency { Total = total } };
            receipt.Document.DocumentId = id;
            return receipt;
        }

        [Fact]
        public void InvoicesAndReceiptsBecomeOneQifRegisterPerAccount()
        {
            var accounting = integration(false);
            // The canceled INV-2 is expected to produce no posting at all.
            accounting.ProcessInvoices(new List<Invoice> { invoice("INV-1", 106m, 6m), invoice("INV-2", 50m, 0m, InvoiceStatus.Canceled) });
            // RCP-1 has payment method 7 and so posts to Cash; RCP-2 has none and posts to the
            // checking account from ReceiptDebit.
            accounting.ProcessReceipts(new List<Receipt> { receipt("RCP-1", 60m, 7), receipt("RCP-2", 46m, null) });

            // In the receivable register the invoice posts twice. The 100 subtotal goes against
            // sales with the customer in the payee line, and the 6 tax goes against GST with only
            // the document number as payee.
            var receivable = "!Account\r\nNAssets:Accounts Receivable\r\nTBank\r\n^\r\n!Type:Bank\r\n" +
                "D03/05/2016\r\nT100.00\r\nNINV-1\r\nPINV-1 Ace\r\nL[Sales and CoGS:Sales]\r\n^\r\n" +
                "D03/05/2016\r\nT6.00\r\nNINV-1\r\nPINV-1\r\nL[Liabilities:GST]\r\n^\r\n";
            var cash = "!Account\r\nNAssets:Cash\r\nTBank\r\n^\r\n!Type:Bank\r\n" +
                "D03/05/2016\r\nT60.00\r\nNRCP-1\r\nPRCP-1 Ace\r\nL[Assets:Accounts Receivable]\r\n^\r\n";
            var checking = "!Account\r\nNAssets:Checking Account\r\nTBank\r\n^\r\n!Type:Bank\r\n" +
                "D03/05/2016\r\nT46.00\r\nNRCP-2\r\nPRCP-2 Ace\r\nL[Assets:Accounts Receivable]\r\n^\r\n";
            // The output uses Environment.NewLine, so the expected text swaps its CRLFs for the
            // platform's line end.
            Assert.Equal((receivable + cash + checking).Replace("\r\n", Environment.NewLine), accounting.OutputQif());
            // One register per account, in the order receivable, Cash, checking.
            Assert.Equal(new[] { "Assets:Accounts Receivable", "Assets:Cash", "Assets:Checking Account" }, accounting.OutputQifs().Select(x => x.Item1.Name));
            Assert.Equal(cash.Replace("\r\n", Environment.NewLine), accounting.OutputQifs()[1].Item2);
        }

        [Fact]
        public void SplitTransactionsCarryTheTaxAsASplit()
        {
            var accounting = integration(true);
            accounting.ProcessInvoices(new List<Invoice> { invoice("INV-1", 106m, 6m) });

            var qif = accounting.OutputQif();

            // With splits, the invoice becomes a single 106 posting whose S and $ lines carry the
            // tax first and then the sales, with no L category line left.
            Assert.Contains(string.Join(Environment.NewLine, "T106.00", "NINV-1", "PINV-1 Ace", "S[Liabilities:GST]", "$6.00", "S[Sales and CoGS:Sales]", "$100.00", "^"), qif);
            Assert.DoesNotContain("L[", qif);
        }

        [Fact]
        public void DocumentsFromBeforeTheLastExportAreOnlyWarnedAbout()
        {
            var accounting = integration(false);
            // A LastExport one minute ahead puts every document before the last export, so the
            // receipt is only listed as a warning and nothing is written.
            accounting.LastExport = DateTime.Now.AddMinutes(1);
            accounting.ProcessReceipts(new List<Receipt> { receipt("RCP-1", 60m, null) });

            Assert.Equal("RCP-1", accounting.WarningTransactions.Single().Number);
            Assert.Equal(string.Empty, accounting.OutputQif());
        }
    }
}
