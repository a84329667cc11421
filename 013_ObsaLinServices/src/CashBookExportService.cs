/*
 * Builds a cash-book export from the payment receipts on cash bills and POS sales bills dated
 * within a range. Query opens a context, loads each source's receipts, maps each one to a row with
 * a fixed source label, and joins both sets into one result set.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Domain.DTO.Accounts;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace ObsaLin.Services
{
    public class CashBookExportService : IServiceBase<CashBookExport>, ICollectionService<CashBookExport>, IDeleteService<CashBookExport>
    {
        public CashBookExport GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public CashBookExport GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public IResultSet<CashBookExport> Query(QueryModel query)
        {
            var resultSet = new ResultSet<CashBookExport>();
            using (var context = new EnterpriseContext())
            {
                // Proxies and lazy loading stay on because the mapping reads the bill, its
                // Document and PaymentMethod through navigation properties that are not included
                // up front. Each access may run its own query, so it must happen while the context
                // is open.
                context.Configuration.ProxyCreationEnabled = true;
                context.Configuration.LazyLoadingEnabled = true;
                var list = new List<CashBookExport>();
                // The date filter uses strict bounds on both ends, so bills dated exactly on
                // StartDate or EndDate are left out; void bills are excluded from both sources.
                var cashBillReceipt = context.CashBills.Where(x => x.Status != CashBillStatus.Canceled && 
                                                x.Document.Date > query.StartDate && x.Document.Date < query.EndDate)
                                    .SelectMany(x => x.CashBillReceipts)
                                    .ToList()
                                    .Select(x => new CashBookExport()
                                    {
                                        DocumentNumber = x.CashBill.Document.DocumentId,
                                        DocumentDate = x.CashBill.Date,
                                        ReceiveFrom = "Cash Sales",
                                        PaymentMethod = x.PaymentMethod.Name,
                                        PaymentAmount = x.UnitValue
                                    })
                                    .ToList();
                // The ToList before Select ends the database query, so the mapping runs in memory
                // inside the using block, where lazy loads still work. Each row's date comes from
                // the bill's own Date, not the Document.Date that the filter tested.
                var salesBillReceipts = context.SalesBills.Where(x => x.Status != SalesBillStatus.Void &&
                                                x.Document.Date > query.StartDate && x.Document.Date < query.EndDate)
                                    .SelectMany(x => x.SalesBillReceipts)
                                    .ToList()
                                    .Select(x => new CashBookExport()
                                    {
                                        DocumentNumber = x.SalesBill.Document.DocumentId,
                                        DocumentDate = x.SalesBill.Date,
                                        ReceiveFrom = "POS Sales",
                                        PaymentMethod = x.PaymentMethod.Name,
                                        PaymentAmount = x.UnitValue
                                    })
                                    .ToList();

                // Rows stay in source order, with all cash-bill receipts first and then all
                // sales-bill receipts, and are not sorted. A range with no bills gives an empty
                // list, not null.
                list.AddRange(cashBillReceipt);
                list.AddRange(salesBillReceipts);

                // Only List is set. Of the query, only StartDate and EndDate are read.
                resultSet.List = list;
            }
            return resultSet;
        }

        public CashBookExport Submit(CashBookExport model)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<CashBookExport> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(CashBookExport item)
        {
            throw new NotImplementedException();
        }
    }
}
