/*
 * Prepares an unsaved goods received note from a purchase order, for a service that only
 * implements Submit. Submit echoes the purchase order id and attaches the prepared note.
 * PrepareGoodsReceivedNote copies header fields from the order and takes the initial status from
 * ERP configuration. It then builds one line per order line, recording how much of each line
 * earlier notes have already received.
 */
using Grassland.Foundation;
using GarbeZo.Common;
using Grassland.Domain;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Linq;
using Grassland.Foundation.DTO;
using GarbeZo;
using Grassland.Enterprise.Domain;
using System;
using Grassland.Enterprise.Domain.DTO.QueryModels;
using Grassland.Enterprise.Domain.DTO;

namespace GarbeZo.Services
{
    public class GoodsReceivedNotePreparationDTOService :
         IServiceBase<GoodsReceivedNotePreparationDTO>,
         ICollectionService<GoodsReceivedNotePreparationDTO>,
         IDeleteService<GoodsReceivedNotePreparationDTO>
    {
        [Dependency]
        public PurchaseOrderService PurchaseOrders { get; set; }

        [Dependency]
        public IServiceBase<Vendor> Vendors { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public GoodsReceivedNotePreparationDTO GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public GoodsReceivedNotePreparationDTO GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public IResultSet<GoodsReceivedNotePreparationDTO> Query(QueryModel query)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only PurchaseOrderId is read from the incoming model, and nothing is saved.
        /// </summary>
        public GoodsReceivedNotePreparationDTO Submit(GoodsReceivedNotePreparationDTO model)
        {
                return new GoodsReceivedNotePreparationDTO()
                {
                    PurchaseOrderId = model.PurchaseOrderId,
                    GoodsReceivedNote = PrepareGoodsReceivedNote(model.PurchaseOrderId)
                };
        }

        public IEnumerable<GoodsReceivedNotePreparationDTO> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(GoodsReceivedNotePreparationDTO item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// First throws InvalidOperationException when no purchase order has the id. Lazy loading
        /// must stay on, because the order lines, their earlier note lines and those lines' notes
        /// are loaded on access. All that access happens inside the using block, before the context
        /// is disposed.
        /// </summary>
        public GoodsReceivedNote PrepareGoodsReceivedNote(int purchaseOrderId)
        {
            using (var context = new EnterpriseContext())
            {
                context.Configuration.LazyLoadingEnabled = true;
                context.Configuration.ProxyCreationEnabled = true;

                var purchaseOrder = context.PurchaseOrders.First(x => x.Id == purchaseOrderId);

                var goodsReceivedNote = new GoodsReceivedNote()
                {
                    PurchaseOrderId = purchaseOrderId,
                    POID = purchaseOrder.DocumentId,
                    VendorName = purchaseOrder.VendorName,
                    Status = ConfigurationManager.Set<ERPConfiguration>().Get(x => x.GoodsReceiving.InitalStatus)
            };

                // ToList materialises the lazily loaded lines, and the new lines are added only to
                // the in-memory note, which is never attached to the context.
                purchaseOrder.PurchaseOrderLines.ToList().ForEach(x => goodsReceivedNote.GoodsReceivedNoteLines.Add(prepareLine(x)));

                return goodsReceivedNote;
            }
        }

        /// <summary>
        /// ReceivedQuantity counts only earlier note lines whose note status is Received. For
        /// example, earlier lines of 4 on a Received note and 3 on a note in another status give 4.
        /// </summary>
        private GoodsReceivedNoteLine prepareLine(PurchaseOrderLine line)
        {
            return new GoodsReceivedNoteLine()
            {
                PurchaseOrderLineId = line.Id,
                ProductId = line.ProductId,
                PurchasedQuantity = line.Quantity,
                ReceivedQuantity = line.GoodsReceivedNoteLines.Where(x => x.GoodsReceivedNote.Status == GoodsReceivedNoteStatus.Received).Sum(x => x.Quantity),
                Item = line.Item,
                Description = line.Description,
                No = line.No,
                Order = line.Order,
                Unit = line.Unit
            };
        }
    }
}
