/*
 * Turns business documents into double-entry transactions between configured account pairs and
 * collects them in one QIF exporter. Each Process method first converts any document created
 * before LastExport into WarningTransactions and removes it from the caller's list. It then
 * filters the rest by status, converts them, and hands the results to the exporter. Tax lines that
 * match TaxAccounts become splits or separate transactions, depending on SplitTransaction. Retail
 * bills and stock movements are collapsed into one summary transaction each. The account
 * properties need to be set before processing, because the conversions dereference them, and
 * OutputQif or OutputQifs read whatever has been added so far.
 */
using System;
using Grassland.Enterprise.Business.Accounting;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using System.Collections.Generic;
using System.Linq;
using Grassland.Declarative;

namespace Grassland.Enterprise.Business
{
    public class AccountingIntegration
    {
        /// <summary>
        /// Only WarningTransactions is created here; TaxAccounts, PaymentMethodAccount and every
        /// Account property start null, so callers assign them before any conversion reads them.
        /// </summary>
        public AccountingIntegration()
        {
            WarningTransactions = new List<Transaction>();
        }

        /// <summary>
        /// When set, documents whose audit creation date is strictly earlier are diverted to
        /// WarningTransactions instead of the exporter; when null, every document is treated as
        /// new.
        /// </summary>
        public DateTime? LastExport { get; set; }

        /// <summary>
        /// True keeps each document as one transaction carrying tax splits; false emits the tax
        /// portions as extra standalone transactions and shrinks the main amount to the remainder.
        /// </summary>
        public bool SplitTransaction { get; set; }

        /// <summary>
        /// Filled only by the Process methods and never passed to qifExport, so these conversions
        /// stay visible to the caller without being exported.
        /// </summary>
        public List<Transaction> WarningTransactions { get; set; }

        public Account CashBillDebit {get;set;}
        public Account CashBillCredit { get; set; }

        public Account InvoiceDebit { get; set; }
        public Account InvoiceCredit { get; set; }

        public Account ReceiptDebit { get; set; }
        public Account ReceiptCredit { get; set; }

        public Account CreditNoteDebit { get; set; }
        public Account CreditNoteCredit { get; set; }

        public Account RetailDebit { get; set; }
        public Account RetailCredit { get; set; }

        public Account PurchaseOrderDebit { get; set; }
        public Account PurchaseOrderCredit { get; set; }

        public Account PaymentDebit { get; set; }
        public Account PaymentCredit { get; set; }
        /// <summary>
        /// Looked up by PayloadId against a payment's or receipt's PaymentMethodId; SingleOrDefault
        /// throws if two entries share a PayloadId, and no match falls back to PaymentDebit or
        /// ReceiptDebit.
        /// </summary>
        public List<Account> PaymentMethodAccount { get; set; }

        public Account InventoryDebit {get;set;}
        public Account CostOfGoodsSoldDebit {get;set;}

        /// <summary>
        /// Matched by Payload against each summary line's TaxCode; two accounts with the same
        /// Payload make the later Single call throw.
        /// </summary>
        public List<Account> TaxAccounts { get; set; } 

        /// <summary>
        /// Accumulates across all Process calls, so the order of Process calls decides only the
        /// order in which transactions are added.
        /// </summary>
        private QIFExporter qifExport = new QIFExporter();

        public void ProcessInvoices(List<Invoice> invoices)
        {
            if (LastExport != null)
            {
                // The older documents are converted without the status filter below, so canceled
                // or draft ones also appear as warnings.
                WarningTransactions.AddRange(invoices.Where(x => x.Audit.CreatedDate < LastExport).SelectMany(x => convertInvoice(x)));
                // RemoveAll mutates the caller's list and has to run after the AddRange above, or
                // the old documents would be gone before they were recorded.
                invoices.RemoveAll(x => x.Audit.CreatedDate < LastExport);
            }
                

            // Canceled, recurring and draft invoices are never exported; an invoice can yield several
            // transactions when tax is split out.
            qifExport.AddTransactions(invoices.Where(x => x.Status != InvoiceStatus.Canceled && x.Status != InvoiceStatus.Recurring && x.Status != InvoiceStatus.Draft).SelectMany(x => convertInvoice(x)).ToList());
        }

        public void ProcessReceipts(List<Receipt> receipts)
        {
            if (LastExport != null)
            {
                // Same diversion as for invoices; each old receipt contributes one warning
                // transaction.
                WarningTransactions.AddRange(receipts.Where(x => x.Audit.CreatedDate < LastExport).Select(x => convertReceipt(x)));
                receipts.RemoveAll(x => x.Audit.CreatedDate < LastExport);
            }


            // Only canceled receipts are skipped; each receipt maps to exactly one transaction.
            qifExport.AddTransactions(receipts.Where(x => x.Status != ReceiptStatus.Canceled).Select(x => convertReceipt(x)).ToList());
        }

        public void ProcessCreditNote(List<CreditNote> creditNotes)
        {
            if (LastExport != null)
            {
                // Old credit notes are converted before removal, so each can add several warning
                // transactions when tax lines match.
                WarningTransactions.AddRange(creditNotes.Where(x => x.Audit.CreatedDate < LastExport).SelectMany(x => convertCreditNote(x)));
                creditNotes.RemoveAll(x => x.Audit.CreatedDate < LastExport);
            }


            // Draft and canceled credit notes are skipped.
            qifExport.AddTransactions(creditNotes.Where(x => x.Status != CreditNoteStatus.Draft && x.Status != CreditNoteStatus.Canceled).SelectMany(x => convertCreditNote(x)).ToList());
        }

        public void ProcessPurchaseOrder(List<PurchaseOrder> purchaseOrders)
        {
            if (LastExport != null)
            {
                // Old purchase orders go to warnings before the list is trimmed to new ones.
                WarningTransactions.AddRange(purchaseOrders.Where(x => x.Audit.CreatedDate < LastExport).SelectMany(x => convertPurchaseOrder(x)));
                purchaseOrders.RemoveAll(x => x.Audit.CreatedDate < LastExport);
            }


            // Only canceled purchase orders are skipped.
            qifExport.AddTransactions(purchaseOrders.Where(x => x.Status != PurchaseOrderStatus.Canceled).SelectMany(x => convertPurchaseOrder(x)).ToList());
        }


        public void ProcessPayment(List<Payment> payments)
        {
            if (LastExport != null)
            {
                // Old payments are converted and then removed from the caller's list.
                WarningTransactions.AddRange(payments.Where(x => x.Audit.CreatedDate < LastExport).Select(x => convertPayment(x)));
                payments.RemoveAll(x => x.Audit.CreatedDate < LastExport);                
            }


            // Only canceled payments are skipped.
            qifExport.AddTransactions(payments.Where(x => x.Status != PaymentStatus.Canceled).Select(x => convertPayment(x)).ToList());
        }

        public void ProcessRetailSalesBill(List<SalesBill> salesBills)
        {
            if (LastExport != null)
            {
                // Old sales bills are recorded as individual warnings even though new ones are
                // exported only as a total.
                WarningTransactions.AddRange(salesBills.Where(x => x.Audit.CreatedDate < LastExport).Select(x => convertSalesBill(x)));
                salesBills.RemoveAll(x => x.Audit.CreatedDate < LastExport);
            }

            // Void bills are excluded; the per-bill transactions are built only to sum their
            // amounts and are then discarded.
            List<Transaction> transactions = salesBills.Where(x=>x.Status != SalesBillStatus.Void).Select(x => convertSalesBill(x)).ToList();

            string description = string.Empty;

            // With LastExport set the text reads "Retail From <last export> Till <now>"; without
            // it only "Till <now>" remains, both using the culture's general short date and time
            // format.
            if (LastExport != null)
                description = "Retail From " + LastExport.Value.ToString("g") + " ";

            description += "Till " + DateTime.Now.ToString("g");

            // Added even when no bills remain, in which case the summed Amount is 0.
            Transaction transaction = new Transaction
            {
                Account = RetailDebit,
                AccountTransferTo = RetailCredit,
                Amount = transactions.Sum(x => x.Amount),
                Description = description,
                Date = DateTime.Today
            };
            qifExport.AddTransaction(transaction);
        }

        public void ProcessStockTransactions(List<StockTransaction> stockTransactions)
        {
            if (LastExport != null)
            {
                WarningTransactions.AddRange(stockTransactions.Where(x => x.Audit.CreatedDate < LastExport).Select(x => convertStockTransaction(x)));
                stockTransactions.RemoveAll(x => x.Audit.CreatedDate < LastExport);
            }

            // No status filter applies here, and each amount already carries the sign chosen in
            // convertStockTransaction, so the sum keeps that sign.
            List<Transaction> transactions = stockTransactions.Select(x => convertStockTransaction(x)).ToList();

            string description = string.Empty;

            if (LastExport != null)
                description = "Cost of Goods Sold From " + LastExport.Value.ToString("g") + " ";

            description += "Till " + DateTime.Now.ToString("g");

            // Moves the summed cost from inventory into cost of goods sold with today's date, not
            // the individual movement dates.
            Transaction transaction = new Transaction
            {
                Account = CostOfGoodsSoldDebit,
                AccountTransferTo = InventoryDebit,                
                Amount = transactions.Sum(x => x.Amount),
                Description = description,
                Date = DateTime.Today
            };
            qifExport.AddTransaction(transaction);
        }

        /// <summary>
        /// Unlike the other conversions, the amount is never negated by an account's Negative flag.
        /// </summary>
        Transaction convertSalesBill(SalesBill salesBill)
        {
            return new Transaction
            {
                Account = RetailDebit,
                AccountTransferTo = RetailCredit,
                Amount = salesBill.Currency.Total,
                Description = "Retail",
                Date = salesBill.Date,
                Number = salesBill.Document.DocumentId,
                Status = salesBill.Status.ToString()
            };
        }

        /// <summary>
        /// For a total of 115 with one tax line of 15 mapped to account T, splits are [T: 15] and
        /// the remainder is 100; split mode gives one 115 transaction with splits T 15 and credit
        /// 100, otherwise a 100 transaction plus a separate 15 transaction to T.
        /// </summary>
        List<Transaction> convertPurchaseOrder(PurchaseOrder purchaseOrder)
        {
            List<Transaction> transactions = new List<Transaction>();
            Transaction transaction = new Transaction
            {
				Account = PurchaseOrderDebit,
                AccountTransferTo = PurchaseOrderCredit,
				Amount = PurchaseOrderDebit.Negative ? -purchaseOrder.Currency.Total : purchaseOrder.Currency.Total, 
				Description = purchaseOrder.DocumentId + " " + purchaseOrder.VendorName, 
				Date = purchaseOrder.Date, 
				Number = purchaseOrder.DocumentId, 
				Status = purchaseOrder.Status.ToString()
            };

            transactions.Add(transaction);

            // Summary lines whose TaxCode has no tax account are dropped, so their amount stays in
            // the remainder; a null Total counts as 0.
            List<TransactionSplit> splits = purchaseOrder.Summary
                .Where(x => TaxAccounts.Any(y => y.Payload == x.TaxCode))
                .Select(x =>
                {
                    Account account = TaxAccounts.Single(y => y.Payload == x.TaxCode);
                    return new TransactionSplit
                    {
                        AccountTransferTo = account,
                        Amount = x.Total.GetValueOrDefault()
                    };
                })
                .ToList();

            // The remainder goes to the document's own credit account so that, in the example
            // above, 15 plus 100 equals the 115 total.
            TransactionSplit transactionSplit = new TransactionSplit
            {
                AccountTransferTo = transaction.AccountTransferTo,
                Amount = transaction.Amount - splits.Sum(x=>x.Amount)
            };


            if (SplitTransaction)
            {
                transaction.Splits = splits;
                transaction.Splits.Add(transactionSplit);
            }
            else
            {
                // Reducing the main amount prevents the tax portion from being counted both here
                // and in the extra transactions.
                transaction.Amount = transactionSplit.Amount;

                transactions.AddRange(splits.Select(x => new Transaction
                {
					Account = PurchaseOrderDebit,
					AccountTransferTo = x.AccountTransferTo, 
					Amount = PurchaseOrderDebit.Negative ? -x.Amount : x.Amount, 
					Description = purchaseOrder.Document.DocumentId, 
					Date = transaction.Date, 
					Number = purchaseOrder.Document.DocumentId, 
					Status = purchaseOrder.Status.ToString()
                }));
            }            

            return transactions;
        }

        Transaction convertPayment(Payment payment)
        {
            // A payment whose method has a dedicated account is booked there; otherwise
            // PaymentDebit is used.
            Account paymentMethodAccount = PaymentMethodAccount.SingleOrDefault(x => x.PayloadId == payment.PaymentMethodId);
            
            if (paymentMethodAccount == null)
                paymentMethodAccount = PaymentDebit;

            return new Transaction
            {
                Account = paymentMethodAccount,
                AccountTransferTo = PaymentCredit,    
                Amount = PaymentCredit.Negative ? -payment.Currency.Total: payment.Currency.Total, 
                Description = payment.Document.DocumentId + " " + payment.VendorName, 
                Date = payment.Date, 
                Number = payment.Document.DocumentId, 
                Status = payment.Status.ToString()
            };

        }


        /// <summary>
        /// Same splitting scheme as purchase orders but with no sign flip: a 230 invoice with tax
        /// lines of 10 and 20 leaves a remainder of 200 for InvoiceCredit.
        /// </summary>
        List<Transaction> convertInvoice(Invoice invoice)
        {
            List<Transaction> transactions = new List<Transaction>();
            Transaction transaction = new Transaction
            {
                Account = InvoiceDebit,
                AccountTransferTo = InvoiceCredit,
                Amount = invoice.Currency.Total,
                Description = invoice.Document.DocumentId + " " + invoice.CustomerName,
                Date = invoice.Date,
                Number = invoice.Document.DocumentId,
                Status = invoice.Status.ToString()
            };

            transactions.Add(transaction);


            // Each summary line matched to a tax account becomes one split carrying that line's
            // total.
            List<TransactionSplit> splits = invoice.Summary
                .Where(x => TaxAccounts.Any(y => y.Payload == x.TaxCode))
                .Select(x =>
                {
                    Account account = TaxAccounts.Single(y => y.Payload == x.TaxCode);
                    return new TransactionSplit
                    {
                        AccountTransferTo = account,
                        Amount = x.Total.GetValueOrDefault()
                    };
                }).ToList();

            TransactionSplit transactionSplit = new TransactionSplit
            {
                AccountTransferTo = transaction.AccountTransferTo,
                Amount = transaction.Amount - splits.Sum(x => x.Amount)
            };

            if (SplitTransaction)
            {
                transaction.Splits = splits;
                transaction.Splits.Add(transactionSplit);
            }
            else
            {
                // Without splitting, the main invoice transaction keeps only the untaxed remainder
                // and each tax line becomes its own transaction.
                transaction.Amount = transactionSplit.Amount;
                transactions.AddRange(splits.Select(x => new Transaction
                {
                    Account = InvoiceDebit,
                    AccountTransferTo = x.AccountTransferTo, 
                    Amount = x.Amount, 
                    Description = invoice.Document.DocumentId,
                    Date = transaction.Date, 
                    Number = invoice.Document.DocumentId, 
                    Status = invoice.Status.ToString()
                }));
            }
            return transactions;

        }

        Transaction convertReceipt(Receipt receipt)
        {
            // Receipts use a payment-method account when one matches and fall back to ReceiptDebit
            // otherwise; the amount is never negated.
            Account paymentMethodAccount = PaymentMethodAccount.SingleOrDefault(x => x.PayloadId == receipt.PaymentMethodId);

            if (paymentMethodAccount == null)
                paymentMethodAccount = ReceiptDebit;

            return new Transaction
            {
                Account = paymentMethodAccount,
                AccountTransferTo = ReceiptCredit,
                Amount = receipt.Currency.Total,
                Description = receipt.Document.DocumentId + " " + receipt.CustomerName,
                Date = receipt.Date,
                Number = receipt.Document.DocumentId,
                Status = receipt.Status.ToString()
            };

        }

        /// <summary>
        /// Mirrors convertInvoice, except that both the main amount and each standalone tax
        /// transaction are negated when CreditNoteDebit.Negative is set.
        /// </summary>
        List<Transaction> convertCreditNote(CreditNote creditNote)
        {
            List<Transaction> transactions = new List<Transaction>();
            Transaction transaction = new Transaction
            {
                Account = CreditNoteDebit,
                AccountTransferTo = CreditNoteCredit,
                Amount = CreditNoteDebit.Negative ? -creditNote.Currency.Total : creditNote.Currency.Total, 
                Description = creditNote.Document.DocumentId + " " + creditNote.CustomerName, 
                Date = creditNote.Date, 
                Number = creditNote.Document.DocumentId, 
                Status = creditNote.Status.ToString()
            };

            transactions.Add(transaction);

            var splits = creditNote.Summary.Where(x => TaxAccounts.Any(y => y.Payload == x.TaxCode))
                .Select(x =>
                {
                    Account account = TaxAccounts.Single(y => y.Payload == x.TaxCode);

                    return new TransactionSplit
                    {
                        AccountTransferTo = account,
                        Amount = x.Total.GetValueOrDefault()
                    };
                }).ToList();

            TransactionSplit transactionSplit = new TransactionSplit
            {
                AccountTransferTo = transaction.AccountTransferTo,
                Amount = transaction.Amount - splits.Sum(x => x.Amount)
            };

            // In split mode the splits list becomes the transaction's Splits, with the remainder
            // split appended last.
            if (SplitTransaction)
            {
                transaction.Splits = splits;
                transaction.Splits.Add(transactionSplit);
            }
            else
            {
                transaction.Amount = transactionSplit.Amount;
                transactions.AddRange(splits.Select(x => new Transaction
                {
                    Account = CreditNoteDebit,
                    AccountTransferTo = x.AccountTransferTo, 
                    Amount = CreditNoteDebit.Negative ? -x.Amount : x.Amount, 
                    Description = creditNote.Document.DocumentId,
                    Date = transaction.Date, 
                    Number = creditNote.Document.DocumentId, 
                    Status = creditNote.Status.ToString()
                }));
            }

            return transactions;
        }


        Transaction convertStockTransaction(StockTransaction stockTransaction)
        {
            // Quantity times unit cost, with either missing counting as 0; for example, 3 units at
            // 2.50 give 7.50, or -7.50 if CostOfGoodsSoldDebit is flagged Negative.
            decimal amount = (decimal)stockTransaction.Quantity.GetValueOrDefault() * stockTransaction.UnitCost.GetValueOrDefault();
            // Dated by the audit creation time and left without a Status, unlike the
            // document-based conversions.
            return new Transaction
            {
                Account = CostOfGoodsSoldDebit,
                AccountTransferTo = InventoryDebit,
                Amount = CostOfGoodsSoldDebit.Negative ? -amount : amount,
                Description = stockTransaction.TransactionType.GetDisplayName() + " " + stockTransaction.Id,
                Date = stockTransaction.Audit.CreatedDate,
                Number = stockTransaction.Id.ToString()
            };
        }


        /// <summary>
        /// Returns the exporter's text for every transaction added so far.
        /// </summary>
        public string OutputQif()
        {
            return qifExport.Export();
        }

        /// <summary>
        /// Pairs each account key from ExportByAccounts with its exported text, in the order the
        /// exporter yields them.
        /// </summary>
        public List<Tuple<Account, string>> OutputQifs()
        {
            return qifExport.ExportByAccounts().Select(x=>new Tuple<Account, string>(x.Key, x.Value)).ToList();
        }

    }
}
