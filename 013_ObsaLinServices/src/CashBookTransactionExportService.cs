/*
 * Turns cash bill and POS sales bill receipts in a date range into flat sales export lines, each
 * tagged with a tax type, a 7% tax amount and a pre-tax amount. The constructor reads two
 * comma-separated lists of tax table ids from enterprise configuration. Query then loads receipts
 * from the database, materializes them, and runs each receipt through the private tax helpers,
 * which classify the bill's tax table id against those lists. An id found in both lists counts as
 * inclusive, because every helper checks the inclusive list first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Services
{
    using Grassland.Foundation;
    using Grassland.Business;
    using Grassland.Enterprise.Common;
    using Grassland.Enterprise.Domain;
    using Grassland.Enterprise.Domain.DTO.Accounts;
    using Grassland.Foundation.DTO;
    using global::Microsoft.Practices.Unity;
    using System.Data.Entity;

    public partial class CashBookTransactionExportService : IServiceBase<CashBookTransactionExport>, ICollectionService<CashBookTransactionExport>, IDeleteService<CashBookTransactionExport>
    {
        /// <summary>
        /// Set by Unity property injection; the tax id lists are built from the constructor
        /// argument, not from this property.
        /// </summary>
        [Dependency()]
        public IConfigurationManager ConfigurationManager
        {
            get;
            set;
        }
        private List<int> inclusiveTaxIds;
        private List<int> exclusiveTaxIds;
        /// <summary>
        /// Each setting is split on commas with empty entries dropped, so "3,,5," yields [3, 5]. An
        /// entry that is not an integer makes Int32.Parse throw, and the service cannot be built.
        /// </summary>
        public CashBookTransactionExportService(IConfigurationManager configurationManager)
        {
            this.inclusiveTaxIds = configurationManager.Set<EnterpriseConfiguration>()
                            .Get(x => x.TransactionExport.InclusiveTaxIds).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(x => Int32.Parse(x)).ToList();
            this.exclusiveTaxIds = configurationManager.Set<EnterpriseConfiguration>()
                            .Get(x => x.TransactionExport.ExclusiveTaxIds).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(x => Int32.Parse(x)).ToList();
        }
        /// <summary>
        /// A null tax table id, or one in neither list, gives "NoTax".
        /// </summary>
        private string retrieveTaxType(decimal total, int? taxTableId)
        {
            if (taxTableId.HasValue)
            {
                if (this.inclusiveTaxIds.Contains(taxTableId.Value))
                {
                    return "ST(INCL)";
                }
                else if (this.exclusiveTaxIds.Contains(taxTableId.Value))
                {
                    return "ST(EXCL)";
                }
            }
            return "NoTax";

        }
        /// <summary>
        /// Both taxed cases take the 7% portion out of a 7%-inclusive total: 107.00 / 1.07 * 0.07 =
        /// 7.00. A null or unknown id gives zero.
        /// </summary>
        private decimal retrieveTaxAmount(decimal total, int? taxTableId)
        {
            if (taxTableId.HasValue)
            {
                if (this.inclusiveTaxIds.Contains(taxTableId.Value))
                {
                    return total / 1.07M * (0.07M);
                }
                else if (this.exclusiveTaxIds.Contains(taxTableId.Value))
                {
                    return total / 1.07M * (0.07M);
                }
            }
            return 0M;
        }
        /// <summary>
        /// True only for an id in the inclusive list; null, exclusive and unknown ids all give
        /// false.
        /// </summary>
        private bool isInclusive(decimal total, int? taxTableId)
        {
            if (taxTableId.HasValue)
            {
                if (this.inclusiveTaxIds.Contains(taxTableId.Value))
                {
                    return true;
                }
                else if (this.exclusiveTaxIds.Contains(taxTableId.Value))
                {
                    return false;
                }
            }
            return false;

        }
        private decimal retrieveBeforeTaxAmount(decimal total, int? taxTableId)
        {
            // Reuses isInclusive so that the inclusive-first check order matches the other
            // helpers.
            var inclusive = this.isInclusive(total, taxTableId);
            if (inclusive)
            {
                return total / 1.07M * (1.00M);
            }
            else if (taxTableId.HasValue && this.exclusiveTaxIds.Contains(taxTableId.Value))
            {
                // Net of 7%: 107.00 becomes 100.00. Untaxed amounts are returned
                // unchanged.
                return total / 1.07M * (1.00M);
            }
            else
            {
                return total;
            }
        }

        /// <summary>
        /// Only the List of the result is assigned here. It holds cash receipt lines followed by
        /// POS receipt lines.
        /// </summary>
        public IResultSet<CashBookTransactionExport> Query(QueryModel query)
        {
            var result = new ResultSet<CashBookTransactionExport>();
            using (var ctx = new EnterpriseContext())
            {
                // Lazy loading lets the in-memory projection reach CashBill.Document and
                // SalesBill.Document through navigation properties. That projection has to finish
                // before the context is disposed at the end of the using block.
                ctx.Configuration.ProxyCreationEnabled = true;
                ctx.Configuration.LazyLoadingEnabled = true;
                var list = new List<CashBookTransactionExport>();
                // Both date bounds are exclusive, so documents dated exactly on StartDate or
                // EndDate are left out. Only void bills are skipped. One export line is
                // produced per receipt, not per bill.
                var cashs = ctx.CashBills.Where(
                            x => x.Status != CashBillStatus.Canceled &&
                                x.Document.Date > query.StartDate &&
                                x.Document.Date < query.EndDate)
                            .SelectMany(x => x.CashBillReceipts).Where(x => x.CashBill != null)
                            .ToList().Select(x => new CashBookTransactionExport()
                            {
                                AccountNumber = "500-0000",
                                AccountDescription = "SALES",
                                Description = "CASH SALES " + x.CashBill.Document.DocumentId,
                                Amount = x.UnitValue,
                                TaxType = retrieveTaxType(x.UnitValue, x.CashBill.TaxTableUsedId),
                                GST = retrieveTaxAmount(x.UnitValue, x.CashBill.TaxTableUsedId),
                                DocumentNumber = x.CashBill.Document.DocumentId,
                                InclusiveTax = this.isInclusive(x.UnitValue, x.CashBill.TaxTableUsedId),
                                BeforeTaxAmount = this.retrieveBeforeTaxAmount(x.UnitValue, x.CashBill.TaxTableUsedId)
                            }).ToList();
                // Same date filter and projection as the cash query, but it skips Void sales bills
                // and uses a "POS SALES" description. ToList runs before Select so that the
                // private helpers execute in memory, because LINQ to Entities cannot translate
                // them to SQL.
                var retails = ctx.SalesBills.Where(
                    x => x.Status != SalesBillStatus.Void &&
                    x.Document.Date > query.StartDate &&
                    x.Document.Date < query.EndDate)
                    .SelectMany(x => x.SalesBillReceipts).Where(x => x.SalesBill != null)
                    .ToList().Select(x => new CashBookTransactionExport()
                    {
                        AccountNumber = "500-0000",
                        AccountDescription = "SALES",
                        Description = "POS SALES " + x.SalesBill.Document.DocumentId,
                        Amount = x.UnitValue,
                        TaxType = retrieveTaxType(x.UnitValue, x.SalesBill.TaxTableUsedId),
                        GST = retrieveTaxAmount(x.UnitValue, x.SalesBill.TaxTableUsedId),
                        DocumentNumber = x.SalesBill.Document.DocumentId,
                        InclusiveTax = this.isInclusive(x.UnitValue, x.SalesBill.TaxTableUsedId),
                        BeforeTaxAmount = this.retrieveBeforeTaxAmount(x.UnitValue, x.SalesBill.TaxTableUsedId)
                    }).ToList();
                // Adding cash lines before POS lines fixes the order of the exported rows.
                list.AddRange(cashs);
                list.AddRange(retails);
                result.List = list;
            }
            return result;
        }
    }
}
