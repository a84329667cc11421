/*
 * Builds a GST filing report for a date range from sales bills, cash bills, invoices, credit notes
 * and purchase orders, each fetched through an injected collection service with its own status
 * filter. Every document's Summary lines are scaled by the document's currency rate, filtered
 * against comma-separated tax code lists read from MalaysiaBusinessConfiguration, and grouped by
 * tax code and name into GSTFillingModel rows. Sales sources yield Collected rows, and purchases
 * yield Paid rows. Only Query does work, and every other interface member throws
 * NotSupportedException.
 */
namespace Grassland.Business.MY
{
    using ObsaLin.Common;
    using Grassland.Enterprise.Domain;
    using Grassland.Enterprise.Domain.DTO;
    using Grassland.Foundation;
    using Grassland.Foundation.DTO;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    public class GSTFillingModelService : IServiceBase<GSTFillingModel>, ICollectionService<GSTFillingModel>, IDeleteService<GSTFillingModel>
    {
        /// <summary>
        /// Unity fills these properties on resolution; an instance created with new leaves them
        /// null, and Query then fails on its first GetCollection call.
        /// </summary>
        [Dependency]
        public ICollectionService<Invoice> Invoices { get; set; }

        [Dependency]
        public ICollectionService<CreditNote> CreditNotes { get; set; }

        [Dependency]
        public ICollectionService<PurchaseOrder> PurchaseOrders { get; set; }

        [Dependency]
        public ICollectionService<CashBill> CashBills { get; set; }

        [Dependency]
        public ICollectionService<SalesBill> SalesBills { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Rows are computed aggregates with no stored identity, so lookup by id cannot be served.
        /// </summary>
        public GSTFillingModel GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public GSTFillingModel GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public IResultSet<GSTFillingModel> Query(QueryModel queryModel)
        {
            // Dates are formatted to the minute, so seconds are dropped; an EndDate of 23:59:59
            // becomes 23:59, and BETWEEN includes both ends.
            var datetime = $"(it.Document.Date BETWEEN DATETIME'{queryModel.StartDate:yyyy-MM-dd HH:mm}' AND DATETIME'{queryModel.EndDate:yyyy-MM-dd HH:mm}')";
            // Voided sales bills are left out. Each source below excludes its own
            // status set instead.
            var salesBillKeyword = datetime + " AND " + DocumentStatusQuery.GenerateNot(SalesBillStatus.Void);
            // The projection changes each Summary item in place and runs only when the sequence is
            // enumerated. That happens at the ToList for the POS models below. Total and Amount
            // are converted to the local currency.
            var salesBills = SalesBills.GetCollection(salesBillKeyword).Where(x => x.Summary != null).SelectMany(x =>
            {
                // A zero rate skips scaling, so lines stay in document currency rather than being
                // zeroed; with rate 4.2, a Total of 10 becomes 42.
                if (x.Currency.Rate != 0)
                {
                    x.Summary.ForEach(y =>
                    {
                        y.Total = y.Total * x.Currency.Rate;
                        y.Amount = y.Amount * x.Currency.Rate;
                    });
                }

                return x.Summary;
            });

            // Cash bills drop only the Canceled status.
            var cashBillKeyword = datetime + " AND " + DocumentStatusQuery.GenerateNot(CashBillStatus.Canceled);
            var cashBills = CashBills.GetCollection(cashBillKeyword).Where(x => x.Summary != null).SelectMany(x =>
            {
                if (x.Currency.Rate != 0)
                {
                    x.Summary.ForEach(y =>
                    {
                        y.Total = y.Total * x.Currency.Rate;
                        y.Amount = y.Amount * x.Currency.Rate;
                    });
                }

                return x.Summary;
            });

            // Invoices drop only the Canceled status.
            var invoiceKeyword = datetime + " AND " + DocumentStatusQuery.GenerateNot(InvoiceStatus.Canceled);
            var invoices = Invoices.GetCollection(invoiceKeyword).Where(x => x.Summary != null).SelectMany(x =>
            {
                if (x.Currency.Rate != 0)
                {
                    x.Summary.ForEach(y =>
                    {
                        y.Total = y.Total * x.Currency.Rate;
                        y.Amount = y.Amount * x.Currency.Rate;
                    });
                }

                return x.Summary;
            });

            // Credit notes are excluded when in either the Draft or the Canceled status.
            var creditNoteKeyword = datetime + " AND " + DocumentStatusQuery.GenerateNot(CreditNoteStatus.Draft, CreditNoteStatus.Canceled);
            var creditNotes = CreditNotes.GetCollection(creditNoteKeyword).Where(x => x.Summary != null).SelectMany(x =>
            {
                if (x.Currency.Rate != 0)
                {
                    x.Summary.ForEach(y =>
                    {
                        y.Total = y.Total * x.Currency.Rate;
                        y.Amount = y.Amount * x.Currency.Rate;
                    });
                }

                return x.Summary;
            });

            // The lists start empty, so a missing configuration value makes Contains false
            // everywhere; an empty output list yields no sales rows.
            var inclusiveTaxCodes = new List<string>();
            var inputTaxes = new List<string>();
            var outputTaxes = new List<string>();

            // Each key is read twice. RemoveEmptyEntries turns "A,,B" into two codes, but entries
            // are not trimmed, so "A, B" gives " B", which matches no name.
            if (!string.IsNullOrEmpty(ConfigurationManager.Set<MalaysiaBusinessConfiguration>().Get(x => x.OutputInputTax.InclusiveTaxCodes)))
            {
                inclusiveTaxCodes = ConfigurationManager.Set<MalaysiaBusinessConfiguration>().Get(x => x.OutputInputTax.InclusiveTaxCodes).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            if (!string.IsNullOrEmpty(ConfigurationManager.Set<MalaysiaBusinessConfiguration>().Get(x => x.OutputInputTax.InputTaxCodes)))
            {
                inputTaxes = ConfigurationManager.Set<MalaysiaBusinessConfiguration>().Get(x => x.OutputInputTax.InputTaxCodes).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            if (!string.IsNullOrEmpty(ConfigurationManager.Set<MalaysiaBusinessConfiguration>().Get(x => x.OutputInputTax.OutputTaxCodes)))
            {
                outputTaxes = ConfigurationManager.Set<MalaysiaBusinessConfiguration>().Get(x => x.OutputInputTax.OutputTaxCodes).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            // Lines are matched on Name, not TaxCode. For inclusive codes the tax is taken out of
            // the amount: Amount 106 with Total 6 gives TaxableAmount 100. ToList enumerates
            // salesBills once, and that is when the rate scaling runs.
            var posModels = salesBills.Where(x => outputTaxes.Contains(x.Name)).GroupBy(x => new { x.TaxCode, x.Name }).Select(x => new GSTFillingModel
            {
                Source = "POS",
                Name = x.Key.Name,
                TaxAmount = x.Sum(y => y.Total.GetValueOrDefault()),
                TaxCode = x.Key.TaxCode,
                Type = TaxChargeType.Collected,
                TaxableAmount = x.Sum(y => y.Amount.GetValueOrDefault()) - (inclusiveTaxCodes.Contains(x.Key.Name) ? x.Sum(y => y.Total.GetValueOrDefault()) : 0)
            }).ToList();

            // The group key includes Name, so x.First().Name equals x.Key.Name.
            var cashSalesModels = cashBills.Where(x => outputTaxes.Contains(x.Name)).GroupBy(x => new { x.TaxCode, x.Name }).Select(x => new GSTFillingModel
            {
                Source = "Cash Sales",
                Name = x.First().Name,
                TaxAmount = x.Sum(y => y.Total.GetValueOrDefault()),
                TaxCode = x.Key.TaxCode,
                Type = TaxChargeType.Collected,
                TaxableAmount = x.Sum(y => y.Amount.GetValueOrDefault()) - (inclusiveTaxCodes.Contains(x.Key.Name) ? x.Sum(y => y.Total.GetValueOrDefault()) : 0)
            }).ToList();

            // Invoices are reported as credit sales. ToList here is the single enumeration that
            // runs the scaling for invoices.
            var creditSaleModels = invoices.Where(x => outputTaxes.Contains(x.Name)).GroupBy(x => new { x.TaxCode, x.Name }).Select(x => new GSTFillingModel
            {
                Source = "Credit Sales",
                Name = x.First().Name,
                TaxAmount = x.Sum(y => y.Total.GetValueOrDefault()),
                TaxCode = x.Key.TaxCode,
                Type = TaxChargeType.Collected,
                TaxableAmount = x.Sum(y => y.Amount.GetValueOrDefault()) - (inclusiveTaxCodes.Contains(x.Key.Name) ? x.Sum(y => y.Total.GetValueOrDefault()) : 0)
            }).ToList();

            // Both figures are negated so that credit notes reduce collected tax: inclusive lines
            // with Amount 106 and Total 6 give TaxAmount -6 and TaxableAmount -100.
            var creditNoteModels = creditNotes.Where(x => outputTaxes.Contains(x.Name)).GroupBy(x => new { x.TaxCode, x.Name }).Select(x => new GSTFillingModel
            {
                Source = "Credit Notes",
                Name = x.Key.Name,
                TaxAmount = -x.Sum(y => y.Total.GetValueOrDefault()),
                TaxCode = x.Key.TaxCode,
                Type = TaxChargeType.Collected,
                TaxableAmount = -(x.Sum(y => y.Amount.GetValueOrDefault()) - (inclusiveTaxCodes.Contains(x.Key.Name) ? x.Sum(y => y.Total.GetValueOrDefault()) : 0))
            }).ToList();

            var purchaseOrderKeyword = datetime + " AND " + DocumentStatusQuery.GenerateNot(PurchaseOrderStatus.Canceled);
            // The purchase lines are scaled the same way as the sales lines, and the scaling runs
            // at the purchaseModels ToList.
            var purchaseOrders = PurchaseOrders.GetCollection(purchaseOrderKeyword).Where(x => x.Summary != null).SelectMany(x =>
            {
                if (x.Currency.Rate != 0)
                {
                    x.Summary.ForEach(y =>
                    {
                        y.Total = y.Total * x.Currency.Rate;
                        y.Amount = y.Amount * x.Currency.Rate;
                    });
                }

                return x.Summary;
            });

            // Purchases are matched against input tax codes and typed Paid. All the sales sources
            // use output codes and Collected.
            var purchaseModels = purchaseOrders.Where(x => inputTaxes.Contains(x.Name)).GroupBy(x => new { x.TaxCode, x.Name }).Select(x => new GSTFillingModel
            {
                Source = "Purchases",
                Name = x.Key.Name,
                TaxAmount = x.Sum(y => y.Total.GetValueOrDefault()),
                TaxCode = x.Key.TaxCode,
                Type = TaxChargeType.Paid,
                TaxableAmount = x.Sum(y => y.Amount.GetValueOrDefault()) - (inclusiveTaxCodes.Contains(x.Key.Name) ? x.Sum(y => y.Total.GetValueOrDefault()) : 0)
            }).ToList();

            // Union is deferred and drops rows that GSTFillingModel's equality treats as equal.
            // Rows come in the order credit sales, credit notes, cash sales, POS, purchases.
            var models = creditSaleModels.Union(creditNoteModels).Union(cashSalesModels).Union(posModels).Union(purchaseModels);

            // The result holds only List; QueryModel is used just for its date range, with no
            // paging or sorting applied.
            return new ResultSet<GSTFillingModel>
            {
                List = models
            };
        }

        /// <summary>
        /// The report is read-only, so submitting a row is rejected.
        /// </summary>
        public GSTFillingModel Submit(GSTFillingModel model)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Rows exist only through Query's date range, so free-text collection queries are
        /// rejected.
        /// </summary>
        public IEnumerable<GSTFillingModel> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Computed rows have nothing to delete.
        /// </summary>
        public void Delete(GSTFillingModel item)
        {
            throw new NotSupportedException();
        }
    }
}
