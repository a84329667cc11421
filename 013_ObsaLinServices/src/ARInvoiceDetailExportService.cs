/*
 * Builds flat sales export rows, one per document line, from invoices, cash bills and sales bills
 * whose document date falls inside a query's date range. The constructor reads two comma-separated
 * lists of tax table ids from configuration. Query reads the default sales account, the default
 * debtor code and the tax rate on each call. It then loads the three document kinds through one
 * Entity Framework context and maps every line to a row, using isInclusive to decide whether the
 * line total includes tax. Only Query does work; the other service members throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO.Accounts;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;

// ReSharper disable once CheckNamespace
namespace ObsaLin.Services
{
    /// <summary>
    /// Exposes the export rows as a read-only query result for the generic service interfaces.
    /// </summary>
    public class ARInvoiceDetailExportService : IServiceBase<DetailInvoiceTransactionExport>, ICollectionService<DetailInvoiceTransactionExport>, IDeleteService<DetailInvoiceTransactionExport>
    {
        /// <summary>
        /// Both id lists are filled once in the constructor and are only read afterwards, so
        /// configuration changes made after construction are not seen.
        /// </summary>
        private List<int> inclusiveTaxIds;
        private List<int> exclusiveTaxIds;

        /// <summary>
        /// Unity injects this property, and Query reads its settings through it, while the
        /// constructor uses its own parameter.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public ARInvoiceDetailExportService(IConfigurationManager configurationManager)
        {
            // Empty entries are dropped, so "3,,5" gives [3, 5] and an empty setting gives an
            // empty list; any entry that is not an integer makes int.Parse throw, which aborts
            // construction.
            this.inclusiveTaxIds = configurationManager.Set<EnterpriseConfiguration>()
                .Get<string>(x => x.TransactionExport.InclusiveTaxIds)
                .Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => int.Parse(x)).ToList();

            this.exclusiveTaxIds = configurationManager.Set<EnterpriseConfiguration>()
                            .Get<string>(x => x.TransactionExport.ExclusiveTaxIds)
                            .Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(x => int.Parse(x)).ToList();
        }

        /// <summary>
        /// Single-item lookup has no meaning for an aggregated export, so it throws.
        /// </summary>
        public DetailInvoiceTransactionExport GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public DetailInvoiceTransactionExport GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public IResultSet<DetailInvoiceTransactionExport> Query(QueryModel query)
        {
            var defaultSalesCode = ConfigurationManager.Set<EnterpriseConfiguration>().Get<string>(x => x.TransactionExport.DefaultSalesAccount);
            var defaultDebtorCode = ConfigurationManager.Set<EnterpriseConfiguration>().Get<string>(x => x.TransactionExport.DefaultDebtorCode);
            // The rate is a fraction; with 0.06 the divisor used for inclusive lines below is
            // 1.06.
            var taxRate = ConfigurationManager.Set<EnterpriseConfiguration>().Get<double>(x => x.TransactionExport.TaxRate);

            List<DetailInvoiceTransactionExport> list = new List<DetailInvoiceTransactionExport>();
            using (var context = new EnterpriseContext())
            {
                // Lazy loading lets the in-memory projection reach Invoice, Customer and Currency
                // on each line, which only works while the context is open, so every ToList must
                // stay inside this using block.
                context.Configuration.ProxyCreationEnabled = true;
                context.Configuration.LazyLoadingEnabled = true;

                // Both date bounds are inclusive. The ToList before Select moves the mapping into
                // memory, because isInclusive and the dynamic customer property cannot be
                // translated to SQL.
                list = context
                    .Invoices.Where(x => x.Document.Date >= query.StartDate && x.Document.Date <= query.EndDate)
                    .OrderBy(x => x.Document.DocumentId).SelectMany(x => x.InvoiceLines).ToList()
                    .Select(x =>
                    {
                        // For an inclusive line with Total 106 and rate 0.06, TaxableAmount is 106
                        // / 1.06 = 100 and Amount stays 106; for an exclusive line both are 106. A
                        // null Total counts as 0.
                        var item = new DetailInvoiceTransactionExport
                        {
                            DocumentNumber = x.Invoice.DocumentId,
                            DocumentDate = x.Invoice.Date,
                            DebtorCode = x.Invoice.Customer != null ? x.Invoice.Customer.Dynamic.GetProperty<string>("CustomerCode") : defaultDebtorCode,
                            JournalType = "SALES",
                            DisplayTerm = "C.O.D.",
                            Description = "SALES",
                            CurrencyCode = "MYR",
                            CurrencyRate = 1.00m,
                            InclusiveTax = isInclusive(x.Invoice.Currency.Total, x.Invoice.TaxTableUsedId),
                            AccountNumber = defaultSalesCode,
                            ToAccountRate = 1.00m,
                            DetailDescription = x.Description,
                            TaxType = "SR_S",
                            TaxableAmount = isInclusive(x.Invoice.Currency.Total, x.Invoice.TaxTableUsedId) ? (x.Total.GetValueOrDefault() / (1 + (decimal)taxRate)) * 1.00m : x.Total.GetValueOrDefault(),
                            Amount = x.Total.GetValueOrDefault()
                        };

                        // Canceled invoices still produce rows with their document number and
                        // date, but with zero amounts.
                        if (x.Invoice.Status == InvoiceStatus.Canceled)
                        {
                            item.TaxableAmount = 0.00m;
                            item.Amount = 0.00m;
                        }

                        return item;
                    }).ToList();

                // Cash bill lines and then sales bill lines are appended after the invoice
                // lines. Each group is ordered by document id only within itself.
                list.AddRange(
                    context.CashBills.Where(x => x.Document.Date >= query.StartDate && x.Document.Date <= query.EndDate)
                        .OrderBy(x => x.Document.DocumentId)
                        .SelectMany(x => x.CashBillLines).ToList()
                        .Select(x =>
                        {
                            // Unlike invoice rows, the detail text comes from the product, as its
                            // item code and name joined by a space, or is empty when the line has
                            // no product.
                            var item = new DetailInvoiceTransactionExport
                            {
                                DocumentNumber = x.CashBill.DocumentId,
                                DocumentDate = x.CashBill.Date,
                                DebtorCode = x.CashBill.Customer != null ? x.CashBill.Customer.Dynamic.GetProperty<string>("CustomerCode") : defaultDebtorCode,
                                JournalType = "SALES",
                                DisplayTerm = "C.O.D.",
                                Description = "SALES",
                                CurrencyCode = "MYR",
                                CurrencyRate = 1.00m,
                                InclusiveTax = isInclusive(x.CashBill.Currency.Total, x.CashBill.TaxTableUsedId),
                                AccountNumber = defaultSalesCode,
                                ToAccountRate = 1.00m,
                                DetailDescription = x.Product != null ? x.Product.ItemCode + " " + x.Product.Name : string.Empty,
                                TaxType = "SR_S",
                                TaxableAmount = isInclusive(x.CashBill.Currency.Total, x.CashBill.TaxTableUsedId) ? (x.Total.GetValueOrDefault() / (1 + (decimal)taxRate)) * 1.00m : x.Total.GetValueOrDefault(),
                                Amount = x.Total.GetValueOrDefault()
                            };

                            // As with invoices, a canceled cash bill keeps its row but exports
                            // zero amounts.
                            if (x.CashBill.Status == CashBillStatus.Canceled)
                            {
                                item.TaxableAmount = 0.00m;
                                item.Amount = 0.00m;
                            }

                            return item;
                        }).ToList());

                // Void sales bills are filtered out here, so only sales bills in other states
                // reach the mapping.
                list.AddRange(
                    context.SalesBills.Where(x => x.Status != SalesBillStatus.Void && x.Document.Date >= query.StartDate && x.Document.Date <= query.EndDate)
                        .OrderBy(x => x.Document.DocumentId)
                        .SelectMany(x => x.SalesBillLines).ToList()
                        .Select(x =>
                        {
                            // Sales bill rows always use the configured default debtor code; no
                            // customer is read for them.
                            var item = new DetailInvoiceTransactionExport
                            {
                                DocumentNumber = x.SalesBill.DocumentId,
                                DocumentDate = x.SalesBill.Date,
                                DebtorCode = defaultDebtorCode,
                                JournalType = "SALES",
                                DisplayTerm = "C.O.D.",
                                Description = "SALES",
                                CurrencyCode = "MYR",
                                CurrencyRate = 1.00m,
                                InclusiveTax = isInclusive(x.SalesBill.Currency.Total, x.SalesBill.TaxTableUsedId),
                                AccountNumber = defaultSalesCode,
                                ToAccountRate = 1.00m,
                                DetailDescription = x.Product != null ? x.Product.ItemCode + " " + x.Product.Name : string.Empty,
                                TaxType = "SR_S",
                                TaxableAmount = isInclusive(x.SalesBill.Currency.Total, x.SalesBill.TaxTableUsedId) ? (x.Total.GetValueOrDefault() / (1 + (decimal)taxRate)) * 1.00m : x.Total.GetValueOrDefault(),
                                Amount = x.Total.GetValueOrDefault()
                            };

                            if (x.SalesBill.Status == SalesBillStatus.Void)
                            {
                                item.TaxableAmount = 0.00m;
                                item.Amount = 0.00m;
                            }

                            return item;
                        }).ToList());
            }
            // Only List is set on the result.
            return new ResultSet<DetailInvoiceTransactionExport> { List = list };
        }

        /// <summary>
        /// The inclusive list is checked first, so an id in both lists counts as inclusive. With
        /// inclusive [1] and exclusive [2], id 1 gives true, 2 gives false, while 7 or no tax table
        /// gives true. The total argument does not affect the result.
        /// </summary>
        private bool isInclusive(decimal total, int? taxTableId)
        {
            if (taxTableId.HasValue)
            {
                if (this.inclusiveTaxIds.Contains(taxTableId.Value))
                {
                    return true;
                }
                if (this.exclusiveTaxIds.Contains(taxTableId.Value))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Export rows are derived from documents and cannot be saved, so this throws.
        /// </summary>
        public DetailInvoiceTransactionExport Submit(DetailInvoiceTransactionExport model)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<DetailInvoiceTransactionExport> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Rows cannot be deleted individually either.
        /// </summary>
        public void Delete(DetailInvoiceTransactionExport item)
        {
            throw new NotSupportedException();
        }
    }
}
