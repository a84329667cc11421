/*
 * Exports sales bill receipts as detail payment rows for accounts receivable. Query is the only
 * working member; every other interface method throws NotSupportedException. Query reads its
 * defaults from the enterprise configuration and loads the receipts of non-void sales bills dated
 * within the query's range. It then maps each receipt to one export row inside the same database
 * context, because the mapping follows navigation properties that load lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO.Accounts;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;

namespace ObsaLin.Services
{
    public class ARPaymentDetailExportService : IServiceBase<DetailPaymentTransactionExport>,
        ICollectionService<DetailPaymentTransactionExport>,
        IDeleteService<DetailPaymentTransactionExport>
    {
        /// <summary>
        /// Unity injects this property, and Query reads configuration through it on every call, so
        /// it must be set before Query runs.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public DetailPaymentTransactionExport GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public DetailPaymentTransactionExport GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public IResultSet<DetailPaymentTransactionExport> Query(QueryModel query)
        {
            var defaultSalesAccount =
                ConfigurationManager.Set<EnterpriseConfiguration>()
                    .Get(x => x.TransactionExport.DefaultSalesAccount);
            // This code is used only for receipts whose sales bill has no customer; those rows
            // carry it as the debtor code.
            var defaultDebtorCode =
                ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.TransactionExport.DefaultDebtorCode);
            var taxRate = ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.TransactionExport.TaxRate);

            var queryResult = new List<DetailPaymentTransactionExport>();
            // The context must stay open until the projection below finishes, since the projection
            // reaches bills and customers through lazy loading. Both ends of the date range are
            // inclusive.
            using (var context = new EnterpriseContext())
            {
                // Proxies and lazy loading let the in-memory projection reach SalesBill and
                // Customer after the receipts are loaded; without them, those navigations would
                // not be fetched when accessed.
                context.Configuration.ProxyCreationEnabled = true;
                context.Configuration.LazyLoadingEnabled = true;

                // The ToList here runs the database query, and everything after it runs in memory.
                var receipts = context.SalesBills
                    .Where(x => x.Status != SalesBillStatus.Void && x.Document.Date >= query.StartDate && x.Document.Date <= query.EndDate)
                    .SelectMany(x => x.SalesBillReceipts)
                    .ToList();

                // Each receipt yields one row. Its payment and knock-off amounts are both
                // UnitValue, and its knock-off number is its own bill's DocumentId, so a receipt
                // of 150 on bill B1 settles 150 of B1. The currency and every rate are fixed, so
                // no conversion is applied.
                queryResult = receipts
                    .Select(
                        t =>
                            new DetailPaymentTransactionExport()
                            {
                                DocumentNumber = t.SalesBill.DocumentId,
                                DocumentDate = t.SalesBill.Date,
                                DebtorCode = t.SalesBill.Customer != null
                                    ? t.SalesBill.Customer.Dynamic.GetProperty<string>("CustomerCode")
                                    : defaultDebtorCode,
                                Description = "Payment of A/c",
                                CurrencyCode = "MYR",
                                ToHomeRate = 1,
                                ToDebtorRate = 1,
                                PaymentMethod = t.PaymentMethodName,
                                PaymentAmount = t.UnitValue,
                                ToBankRate = 1,
                                KnockOffDocumentType = "RI",
                                KnockOffDocumentNumber = t.SalesBill.DocumentId,
                                KnockOffAmount = t.UnitValue
                            })
                    .ToList();
            }

            // When no receipts match, the result set holds an empty list rather than null.
            return new ResultSet<DetailPaymentTransactionExport>()
            {
                List = queryResult
            };
        }

        public DetailPaymentTransactionExport Submit(DetailPaymentTransactionExport model)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<DetailPaymentTransactionExport> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public void Delete(DetailPaymentTransactionExport item)
        {
            throw new NotSupportedException();
        }
    }
}
