/*
 * Builds a paged view of stock on order from purchase order lines. Query maps the caller's field
 * names to purchase order line paths, fetches one page from the injected line service with each
 * line's order and product loaded, keeps lines whose order is open or receiving, and turns each
 * into a StockOnOrder carrying quantity, unit, expected arrival and the order's document id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using GarbeZo.Common;
using Grassland.Enterprise.Common;
using System.Security.Principal;
using Microsoft.Practices.Unity;

namespace GarbeZo.Services
{
    public class StockOnOrderService: IServiceBase<StockOnOrder> 
    {
        #region Dependencies
        /// <summary>
        /// Unity sets this property when it builds the service, and Query calls it, so a service
        /// built without the container has nothing to query with.
        /// </summary>
        [Dependency()]
        public IServiceBase<PurchaseOrderLine> PurchaseOrderLines
        {
            get;set;
        }
        #endregion

        public IEnumerable<StockOnOrder> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(StockOnOrder item)
        {
            throw new NotImplementedException();
        }

        public StockOnOrder GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public StockOnOrder GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public StockOnOrder Submit(StockOnOrder model)
        {
            throw new NotImplementedException();
        }

        public IResultSet<StockOnOrder> Query(QueryModel query)
        {
            // Changes the caller's QueryModel in place: for example Type "ItemCode" becomes
            // "Item", a purchase order line field; a type not listed here passes through
            // unchanged.
            switch(query.Type)
            {
                case "Name":
                    query.Type = "Description";
                    break;
                case "ItemCode":
                    query.Type = "Item";
                    break;
                case "Document":
                    query.Type = "PurchaseOrder.Document.DocumentId";
                    break;
            }

            // Replaces any includes the caller set; the order must be loaded because the filter
            // and the projection read its status, arrival date and document.
            query.Includes = new string[] { "PurchaseOrder", "Product" };

            var stockLines = PurchaseOrderLines.Query(query);

            // Keeps only lines whose order is Open or Receiving. This runs in memory on the
            // page already returned by the line query.
            var list = stockLines.List.Where(x => x.PurchaseOrder.Status == PurchaseOrderStatus.Open || x.PurchaseOrder.Status == PurchaseOrderStatus.Receiving)
                        .Select(z => new StockOnOrder()
                        {
                            ExpectedArrival = z.PurchaseOrder.ExpectedArrivalDate,                            
                            ItemCode = z.Item,
                            Name = z.Description,
                            StockUnit = new StockUnit()
                            {
                                Quantity = z.Quantity,
                                Unit = z.Unit
                            },
                            Document = new Grassland.Domain.EntityLink()
                            {
                                ItemIdentifier = z.PurchaseOrder.Document.DocumentId
                            },
                            PurchaseOrder = new PurchaseOrder()
                            {
                                DocumentId = z.PurchaseOrder.Document.DocumentId
                            },
                            PurchaseOrderId = z.PurchaseOrderId
                        }).ToList();

            // Paging values come from the line query, so TotalItems counts lines before the status
            // filter was applied.
            return new ResultSet<StockOnOrder>() 
            {
                CurrentPage = stockLines.CurrentPage,
                PageSize = stockLines.PageSize,
                TotalItems = stockLines.TotalItems,
                List = list
            };
        }
    }
}
