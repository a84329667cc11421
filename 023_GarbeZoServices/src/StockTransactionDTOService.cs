/*
 * Builds a read-only stock movement report by querying stock transactions for a date window and
 * flattening each one, with its product and store, into a StockTransactionDTO. Before the
 * transaction query runs, Query loads invoices, sales bills, cash bills and credit notes dated
 * inside the same window, each with its lines. The injected services supply all data, and the
 * transaction query's paging settings pass through unchanged.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarbeZo.Services
{
    public class StockTransactionDTOService : IServiceBase<StockTransactionDTO>, ICollectionService<StockTransactionDTO>, IDeleteService<StockTransactionDTO>
    {
        public StockTransactionDTO GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public StockTransactionDTO GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Unity fills these properties only when the instance is resolved through the container,
        /// so Query needs all five set before it runs.
        /// </summary>
        [Dependency]
        public IServiceBase<StockTransaction> StockTransaction { get; set; }

        [Dependency]
        public IServiceBase<Invoice> Invoices { get; set; }

        [Dependency]
        public IServiceBase<SalesBill> SalesBills { get; set; }

        [Dependency]
        public IServiceBase<CashBill> CashBills { get; set; }

        [Dependency]
        public IServiceBase<CreditNote> CreditNotes { get; set; }

        public IResultSet<StockTransactionDTO> Query(QueryModel query)
        {
            // The date window is inclusive on both ends and formatted to the minute, so an end
            // time of 23:59:45 becomes 23:59 and later seconds fall outside.
            var invoiceQuery = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " + ObsaLin.Common.DocumentStatusQuery.GenerateNot(InvoiceStatus.Canceled), query.StartDate, query.EndDate);
            // Canceled invoices are left out, and their lines are included.
            Invoices.GetCollection(invoiceQuery, new string[] { "InvoiceLines" });
            // Sales bills use a Void status rather than Canceled as the excluded state.
            var salesBillQuery = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " + ObsaLin.Common.DocumentStatusQuery.GenerateNot(SalesBillStatus.Void), query.StartDate, query.EndDate);
            SalesBills.GetCollection(salesBillQuery, new string[] { "SalesBillLines" });
            var cashBillQuery = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " + ObsaLin.Common.DocumentStatusQuery.GenerateNot(CashBillStatus.Canceled), query.StartDate, query.EndDate);
            CashBills.GetCollection(cashBillQuery, new string[] { "CashBillLines" });
            // Credit notes exclude two statuses, so drafts are left out as well as canceled ones.
            var creditNoteQuery = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}') AND " + ObsaLin.Common.DocumentStatusQuery.GenerateNot(CreditNoteStatus.Canceled, CreditNoteStatus.Draft), query.StartDate, query.EndDate);
            CreditNotes.GetCollection(creditNoteQuery, new string[] { "CreditNoteLines" });
            // This replaces any includes the caller set, because the mapping below reads Product,
            // Store and the other navigation properties.
            query.Includes = new string[] {  "Product", "Stock", "Store", "StockState" };
            var p = StockTransaction.Query(query);
           
            // SellingPrice comes from the transaction's dynamic property bag, so it may be null.
            // StoreName is null when StoreId is null. Date is the audit creation time, not the
            // document date.
            var resultList = p.List.Select(x => new StockTransactionDTO
            {
                ProductId = x.ProductId,
                Quantity = x.Quantity,
                TransactionType=x.TransactionType,
                Unit = x.Unit,
                UnitCost = x.UnitCost,
                SellingPrice = GrasslandDynamicHelper.GetProperty<decimal?>(x.Dynamic, "SellingPrice"),
                Cost = x.Cost,
                StoreId = x.StoreId,
                StockStateId = x.StockStateId,
                StockId = x.StockId,
                Serial = x.Serial,
                SecondarySerial = x.SecondarySerial,
                ItemCode = x.Product.ItemCode,
                ProductName = x.Product.Name,
                StoreName=x.StoreId!=null? x.Store.Name:null,                
                DocumentId = x.Link.ItemIdentifier,
                Date=x.Audit.CreatedDate

            }).ToList();
            // TotalItems is taken from the transaction query, so paging totals match the mapped
            // list.
            return new ResultSet<StockTransactionDTO>()
            {
                List = resultList,
                TotalItems = p.TotalItems
            };
        }

        public StockTransactionDTO Submit(StockTransactionDTO model)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<StockTransactionDTO> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(StockTransactionDTO item)
        {
            throw new NotImplementedException();
        }
    }
}
