/*
 * Builds a read-only, paged list of outstanding stock demand from three sources in the enterprise
 * database: confirmed work order lines that consume a material, open sales order lines, and
 * approved or closed purchase requisition lines. Query is the only member backed by data, and
 * every other interface member throws NotSupportedException. For each source, Query filters by
 * search text, adds that source's count to a running total and projects the rows into
 * StockOnRequest. It then swaps each source entity for a generated document link and sorts the
 * merged rows by request date before cutting out the page. Item code and name for work order lines
 * come from the injected Materials service.
 */
using Grassland.Foundation.DTO;
using Grassland.Services;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;

namespace GarbeZo.Services
{
    public class StockOnRequestService : Grassland.Foundation.IServiceBase<Grassland.Enterprise.Domain.DTO.StockOnRequest>, Grassland.Foundation.ICollectionService<Grassland.Enterprise.Domain.DTO.StockOnRequest>, Grassland.Foundation.IDeleteService<Grassland.Enterprise.Domain.DTO.StockOnRequest>
    {
        /// <summary>
        /// Unity sets this property by injection, and Query's cross-ref step calls it for every
        /// work order row, so it must be set before Query runs.
        /// </summary>
        [Dependency]
        public Grassland.Foundation.IServiceBase<Grassland.Enterprise.Domain.Material> Materials { get; set; }

        [Dependency]
        public Grassland.Foundation.IServiceBase<Grassland.Enterprise.Domain.Product> Products { get; set; }
        

        public IEnumerable<Grassland.Enterprise.Domain.DTO.StockOnRequest> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public void Delete(Grassland.Enterprise.Domain.DTO.StockOnRequest item)
        {
            throw new NotSupportedException();
        }

        public Grassland.Enterprise.Domain.DTO.StockOnRequest GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public Grassland.Enterprise.Domain.DTO.StockOnRequest GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each source takes (CurrentPage+1)*PageSize rows because the requested page can draw rows
        /// from any source. For example, with CurrentPage 2 and PageSize 10, each source supplies
        /// up to 30 of its earliest rows, up to 90 are merged, and the final step skips 20 and
        /// keeps 10. This works because each source is ordered by the same creation date that
        /// becomes RequestedOn.
        /// </summary>
        public Grassland.Foundation.DTO.IResultSet<Grassland.Enterprise.Domain.DTO.StockOnRequest> Query(Grassland.Foundation.DTO.QueryModel query)
        {
            List<Grassland.Enterprise.Domain.DTO.StockOnRequest> productions;
            // The total sums each source's full filtered count, not the trimmed rows, so it
            // reports the size of the whole merged result for paging.
            int totalItems=0;
            using (var context =  new Grassland.Enterprise.Domain.EnterpriseContext())
            {
                //1. Work Order Lines
                var workOrders = context.WorkOrders.Where(x=>x.Status== WorkOrderStatus.Confirmed)
                                                   .SelectMany(x => x.WorkOrderLines)
                                                   .Where(x => x.BillOfMaterialLine != null && x.BillOfMaterialLine.MaterialId.HasValue);
                // Work order lines are searched by the material's item code. Sales and purchase
                // lines are searched by their own Item text.
                if (!string.IsNullOrEmpty(query.SearchText))
                {
                    workOrders = workOrders.Where(x => x.BillOfMaterialLine.Material.ItemCode.Contains(query.SearchText));
                }

                // Count runs as its own database query before projection and paging.
                totalItems += workOrders.Count();

                // Remaining quantity is the line quantity minus processed issue notes plus
                // processed return notes. For example, 100 requested, 60 issued and 10 returned
                // gives 50. The cast to double? lets Sum over no notes yield null instead of
                // failing, and ?? 0 turns that null into zero.
                var workOrderLines = workOrders
                        .Select(x => new Grassland.Enterprise.Domain.DTO.StockOnRequest
                        {
                            WorkOrder = x.WorkOrder,
                            StockUnit = new Grassland.Enterprise.Domain.DTO.StockUnit
                            {
                                ProductId = x.BillOfMaterialLine.MaterialId.Value,
                                Quantity = x.Quantity - (
                                (double?)x.MaterialIssueNoteLines.Where(y=>y.MaterialIssueNote.Status==MaterialIssueNoteStatus.Processed).Sum(y=>y.Quantity)??0) 
                                + (
                                (double?)x.MaterialReturnNoteLines.Where(y => y.MaterialReturnNote.Status == MaterialReturnNoteStatus.Processed).Sum(y => y.Quantity) ?? 0),
                                Unit = x.Unit
                            },
                            RequestedOn = x.WorkOrder.Audit.CreatedDate
                        });

                // ToList runs the query here, so the work order rows are in memory before the
                // other sources are appended.
                productions = workOrderLines.OrderBy(x => x.WorkOrder.Audit.CreatedDate).Take((query.CurrentPage+1)*query.PageSize).ToList();
                // 2. SalesOrder 

                var salesOrderLines = context.SalesOrders.Where(x => x.Status == SalesOrderStatus.Open)
                                                   .SelectMany(x => x.SalesOrderLines);
                if (!string.IsNullOrEmpty(query.SearchText))
                {
                    salesOrderLines = salesOrderLines.Where(x => x.Item.Contains(query.SearchText));
                }

                totalItems += salesOrderLines.Count();

                // Sales lines without a product get ProductId 0, and their item code and name come
                // straight from the line.
                productions.AddRange(salesOrderLines
                        .Select(x => new Grassland.Enterprise.Domain.DTO.StockOnRequest
                        {
                            SalesOrder = x.SalesOrder,
                            StockUnit = new Grassland.Enterprise.Domain.DTO.StockUnit
                            {
                                ProductId = x.ProductId.HasValue? x.ProductId.Value : 0,
                                Quantity = x.Quantity,
                                Unit = x.Unit
                            },
                            ItemCode = x.Item,
                            Name = x.Description,
                            RequestedOn = x.SalesOrder.Audit.CreatedDate
                        }).OrderBy(x => x.SalesOrder.Audit.CreatedDate).Take((query.CurrentPage+1)*query.PageSize).ToList());

                // 3. Purchase Request
                var purchaseRequestLines = context.PurchaseRequisitions.Where(x => x.Status == PurchaseRequisitionStatus.Approved || x.Status == PurchaseRequisitionStatus.Closed)
                                                                       .SelectMany(x => x.Lines);
                if (!string.IsNullOrEmpty(query.SearchText))
                {
                    purchaseRequestLines = purchaseRequestLines.Where(x => x.Item.Contains(query.SearchText));
                }

                totalItems += purchaseRequestLines.Count();

                productions.AddRange(purchaseRequestLines
                                        .Select(x => new Grassland.Enterprise.Domain.DTO.StockOnRequest
                        {
                            PurchaseRequisition = x.PurchaseRequisition,
                            PurchaseRequisitionLine = x,
                            StockUnit = new Grassland.Enterprise.Domain.DTO.StockUnit
                            {
                                ProductId = x.ProductId.HasValue? x.ProductId.Value : 0,
                                Quantity = x.Quantity,
                                Unit = x.Unit,
                                UnitValue = x.UnitValue
                            },
                            ItemCode = x.Item,
                            Name = x.Description,
                            RequestedOn = x.PurchaseRequisition.Audit.CreatedDate
                        }).OrderBy(x => x.PurchaseRequisition.Audit.CreatedDate).Take((query.CurrentPage+1)*query.PageSize).ToList());

                //Fill out the cross refs
                productions.ForEach(x =>
                {
                    // Work order rows carry no item code or name from the projection, so both are
                    // looked up through Materials by ProductId, which costs two service calls per
                    // row. WorkOrder is cleared so the returned item holds only the link.
                    if (x.WorkOrder != null)
                    {
                        x.Document = EntityLinkCreator.GenerateLink(x.WorkOrder);
                        x.WorkOrder = null;
                        x.ItemCode = this.Materials.GetItemById(x.StockUnit.ProductId).ItemCode;
                        x.Name = this.Materials.GetItemById(x.StockUnit.ProductId).Name;
                    }
                    if (x.SalesOrder != null)
                    {
                        x.Document = EntityLinkCreator.GenerateLink(x.SalesOrder);
                        x.SalesOrder = null;
                    }
                    if (x.PurchaseRequisition != null)
                    {
                        // Reference must be copied before PurchaseRequisition is cleared on the
                        // next line, or the read would hit null.
                        x.Document = EntityLinkCreator.GenerateLink(x.PurchaseRequisition);
                        x.Reference = x.PurchaseRequisition.Reference;
                        x.PurchaseRequisition = null;
                    }
                });

                
                //the return set
                var result = new ResultSet<Grassland.Enterprise.Domain.DTO.StockOnRequest>();
                result.CurrentPage = query.CurrentPage;
                // The merged rows are sorted across all sources only here. The skip then drops
                // earlier pages, and the remaining rows past PageSize are discarded.
                result.List = productions.OrderBy(x=>x.RequestedOn).Skip(query.PageSize * query.CurrentPage).Take(query.PageSize).ToList();
                result.PageSize = query.PageSize;
                // TotalItems can exceed the number of rows actually fetched, since each source was
                // capped at (CurrentPage+1)*PageSize.
                result.TotalItems =  totalItems;

                return result;
            }

        }

        public Grassland.Enterprise.Domain.DTO.StockOnRequest Submit(Grassland.Enterprise.Domain.DTO.StockOnRequest model)
        {
            throw new NotSupportedException();

        }
    }
}
