/*
 * Builds report rows for stock issues, receives and transfers. Query opens an EnterpriseContext,
 * picks the document set by the first matching payload key, filters and orders the documents with
 * inPeriod, then flattens each document into one row per line through fill. inPeriod materializes
 * the documents with their includes before the context closes. The line expansion and fill, which
 * reads each line through dynamic, therefore run in memory rather than in the database. The result
 * is one unpaged list.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;

namespace GarbeZo.Services
{
    /// <summary>
    /// The stock issues, stock received and stock transfer reports: a row per line of each document of the kind the
    /// payload names ("StockIssues", "StockReceived", "StockTransfer") dated from StartDate up to but excluding EndDate.
    /// </summary>
    public class StockIssueReceivedTransferReportService : IServiceBase<StockIssueReceivedTransferReportDTO>, ICollectionService<StockIssueReceivedTransferReportDTO>, IDeleteService<StockIssueReceivedTransferReportDTO>
    {
        public StockIssueReceivedTransferReportDTO GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public StockIssueReceivedTransferReportDTO GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public IResultSet<StockIssueReceivedTransferReportDTO> Query(QueryModel query)
        {
            var list = new List<StockIssueReceivedTransferReportDTO>();
            using (var context = new EnterpriseContext())
            {
                // Keys are tested in this order and only the first one present is used; with none
                // of them the list stays empty. Fields that differ per kind are set in the
                // initializer, while fill adds those the three kinds share; for transfers StoreId
                // and StoreName are the source store and DstoreId and DstoreName the destination.
                if (query.Payload.ContainsKey("StockIssues"))
                    list = inPeriod(context.StockIssues.Include(x => x.Store).Include(x => x.StockIssueLines.Select(y => y.Product)), query)
                        .SelectMany(x => x.StockIssueLines.OrderBy(y => y.Order).Select(y => fill(new StockIssueReceivedTransferReportDTO
                        {
                            StoreId = x.StoreId, StoreName = x.StoreName, IssuesStatus = x.Status, StatusText = x.Status.ToString(), BranchId = x.BranchId, StockReceiveId = y.StockReceiveId
                        }, x, y))).ToList();
                else if (query.Payload.ContainsKey("StockReceived"))
                    list = inPeriod(context.StockReceives.Include(x => x.Store).Include(x => x.StockReceiveLines.Select(y => y.Product)), query)
                        .SelectMany(x => x.StockReceiveLines.OrderBy(y => y.Order).Select(y => fill(new StockIssueReceivedTransferReportDTO
                        {
                            StoreId = x.StoreId, StoreName = x.StoreName, ReceivedStatus = x.Status, StatusText = x.Status.ToString(), BranchId = x.BranchId, StockReceiveId = y.StockReceiveId
                        }, x, y))).ToList();
                else if (query.Payload.ContainsKey("StockTransfer"))
                    list = inPeriod(context.StockTransfers.Include(x => x.SourceStore).Include(x => x.DestinationStore).Include(x => x.StockTransferLines.Select(y => y.Product)), query)
                        .SelectMany(x => x.StockTransferLines.OrderBy(y => y.Order).Select(y => fill(new StockIssueReceivedTransferReportDTO
                        {
                            StoreId = x.SourceStoreId, StoreName = x.SourceStoreName, DstoreId = x.DestinationStoreId, DstoreName = x.DestinationStoreName,
                            TransferStatus = x.Status, StatusText = x.Status.ToString(), BranchId = x.BranchId, StockTransferId = y.StockTransferId
                        }, x, y))).ToList();
            }
            return new ResultSet<StockIssueReceivedTransferReportDTO> { List = list, PageSize = 0 };
        }

        /// <summary>The documents not deleted, dated in the period, by date and id.</summary>
        private static List<T> inPeriod<T>(IQueryable<T> documents, QueryModel query) where T : GrasslandDocumentable
        {
            // EndDate is exclusive: a document dated exactly at EndDate belongs to the next
            // period, so back-to-back periods never count a document twice. Deleted documents are
            // dropped, and ordering by Id after Date keeps documents of the same date in a fixed
            // order; lines are then ordered by Order within each document.
            return documents.Where(x => !x.Audit.Deleted && x.Document.Date >= query.StartDate && x.Document.Date < query.EndDate)
                .OrderBy(x => x.Document.Date).ThenBy(x => x.Id).ToList();
        }

        /// <summary>The document's number, date and remark and the line's fields (the three line types name them alike).</summary>
        private static StockIssueReceivedTransferReportDTO fill(StockIssueReceivedTransferReportDTO row, GrasslandDocumentable document, dynamic line)
        {
            row.DocumentId = document.DocumentId;
            row.DateTime = document.Date;
            row.Remark = document.Remark;
            // line is dynamic, so these members are bound at run time; a line type lacking one of
            // them throws when the row is filled, not at compile time.
            row.No = line.No;
            row.Order = line.Order;
            row.Item = line.Item;
            row.ProductId = line.ProductId;
            // A line without a loaded product gets a null item code instead of failing.
            row.ItemCode = line.Product == null ? null : line.Product.ItemCode;
            row.Description = line.Description;
            row.UnitValue = line.UnitValue;
            row.Unit = line.Unit;
            row.Quantity = line.Quantity;
            row.Total = line.Total;
            return row;
        }

        public StockIssueReceivedTransferReportDTO Submit(StockIssueReceivedTransferReportDTO model)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<StockIssueReceivedTransferReportDTO> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(StockIssueReceivedTransferReportDTO item)
        {
            throw new NotImplementedException();
        }
    }
}
