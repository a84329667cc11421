/*
 * Applies a stock-process request to one kind of source document: a stock transfer, stock issue,
 * stock receipt, purchase order, goods received note, delivery note or credit note. Submit picks a
 * handler from the request Type, and each handler does the same steps. It loads the document with
 * its lines and products, sets the document's new status, keeps lines that have a product id, a
 * physical product and a quantity, and submits one ProductProcessDTO per kept line. It then saves
 * the document through its service and returns a StockProcessDTO with the type and the saved id.
 * The transfer-out, issue and delivery paths call CheckStock before any line process is submitted.
 * Every line's process is submitted before its document is saved.
 */
namespace GarbeZo.Services.DTOServices
{
    using ObsaLin.Common;
    using Grassland.Domain;
    using Grassland.Enterprise.Domain;
    using Grassland.Enterprise.Domain.DTO;
    using Grassland.Foundation;
    using Grassland.Foundation.DTO;
    using Grassland.Services;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class StockProcessDTOService : IServiceBase<StockProcessDTO>, ICollectionService<StockProcessDTO>, IDeleteService<StockProcessDTO>
    {
        /// <summary>
        /// Container resolves IProductStockService and the goods received note service when a
        /// handler runs, rather than holding them as injected properties.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<StockTransfer> StockTransfers { get; set; }

        [Dependency]
        public IServiceBase<ProductProcessDTO> ProductProcessDTOs { get; set; }

        [Dependency]
        public IServiceBase<StockIssue> StockIssues { get; set; }

        [Dependency]
        public IServiceBase<StockReceive> StockReceives { get; set; }

        [Dependency]
        public IServiceBase<PurchaseOrder> PurchaseOrders { get; set; }

        /// <summary>
        /// DeliveryNote and CreditNote are document services despite the singular names;
        /// GoodsDeliverd and CreditNoteGoodsReturned load and save through them.
        /// </summary>
        [Dependency]
        public IServiceBase<DeliveryNote> DeliveryNote { get; set; }

        [Dependency]
        public IServiceBase<CreditNote> CreditNote { get; set; }

        /// <summary>
        /// Supplies CRMConfiguration, whose Inventory.Enable flag decides whether delivery notes
        /// and credit notes record stock movements.
        /// </summary>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// The purchase order, goods received and delivery paths use this to load the full Product
        /// by its id string and put it on the process record.
        /// </summary>
        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        /// <summary>
        /// Reads only Type and StockDocumentId from the model and passes StockDocumentId to the
        /// matching handler as that handler's document id.
        /// </summary>
        public virtual StockProcessDTO Submit(StockProcessDTO model)
        {
            if (model.Type == StockProcessType.TransferOut)
            {
                return this.StockTransferOut(model.StockDocumentId);
            }
            if (model.Type == StockProcessType.TransferIn)
            {
                return this.StockTransferIn(model.StockDocumentId);
            }
            if (model.Type == StockProcessType.Issue)
            {
                return this.StockIssueProcessed(model.StockDocumentId);
            }
            if (model.Type == StockProcessType.Receive)
            {
                return this.StockReceiveProcessed(model.StockDocumentId);
            }
            if (model.Type == StockProcessType.Purchase)
            {
                return this.PurchaseOrderStockReceived(model.StockDocumentId);
            }
            if (model.Type == StockProcessType.GoodsReceive)
            {
                return this.GoodsReceived(model.StockDocumentId);
            }
            if (model.Type == StockProcessType.Delivered)
            {
                return this.GoodsDeliverd(model.StockDocumentId);
            }
            if (model.Type == StockProcessType.CreditNoteReceived)
            {
                return this.CreditNoteGoodsReturned(model.StockDocumentId);
            }

            // Reached for any Type not tested above, so the caller gets null rather than an
            // exception.
            return null;
        }

        /// <summary>
        /// Moves a transfer to TransferedOut and submits one product process per eligible line, from
        /// SourceStoreId toward DestinationStoreId.
        /// </summary>
        public StockProcessDTO StockTransferOut(int stockTransferId)
        {
            // Lines are loaded with their Product because the line filter below reads
            // x.Product.Type.
            var stockTransfer = this.StockTransfers.GetItemById(stockTransferId, includes: new[] { "StockTransferLines.Product" });
            // The status is changed on the loaded entity here but is only saved at the end, by
            // StockTransfers.Submit.
            stockTransfer.Status = StockTransferStatus.TransferedOut;

            // Lines without a product id, without a quantity, or whose product lacks the Physical
            // flag are skipped without notice. Serials are read from each line's dynamic
            // properties under "Serials".
            var lines = stockTransfer.StockTransferLines.Where(x => x.ProductId.HasValue && x.Product.Type.HasFlag(ProductType.Physical) && x.Quantity.HasValue)
                .Select(x => new
                {
                    Id = x.Id,
                    ProductId = x.ProductId.Value,
                    Quantity = x.Quantity.Value,
                    UnitCost = x.UnitValue,
                    Unit = x.Unit,
                    Serials = x.Dynamic.GetProperty<List<string>>("Serials")
                }).ToList();

            // CheckStock gets every kept line at once, each measured against the source store,
            // before any per-line process is submitted.
            this.Container.Resolve<IProductStockService>().CheckStock(lines.Select(x => new StockUnit { ProductId = x.ProductId, Quantity = x.Quantity, StoreId = stockTransfer.SourceStoreId, Serials = x.Serials }).ToList());
            // Each line becomes a ProductStockTransferOut process out of SourceStoreId.
            // DestinationStoreId.Value is read for every line, so a transfer with kept lines needs
            // a destination store set.
            lines.ForEach(x =>
            {
                this.ProductProcessDTOs.Submit(new ProductProcessDTO
                {
                    ProductId = x.ProductId,
                    Type = ProductProcessType.ProductStockTransferOut,
                    StockUnit = new StockUnit
                    {
                        Quantity = x.Quantity,
                        UnitValue = x.UnitCost,
                        Unit = x.Unit,
                        StoreId = stockTransfer.SourceStoreId,
                        Serials = x.Serials
                    },
                    DestinationStoreId = stockTransfer.DestinationStoreId.Value,
                    TransferLineId = x.Id,
                    DocLink = EntityLinkCreator.GenerateLink(stockTransfer)
                });
            });

            // The transfer is saved only after all line processes are submitted, and the returned
            // id is taken from the saved entity.
            stockTransfer = this.StockTransfers.Submit(stockTransfer);
            return new StockProcessDTO
            {
                Type= StockProcessType.TransferOut,
                StockDocumentId = stockTransfer.Id
            };
        }

        /// <summary>
        /// Marks a transfer TransferedIn and submits one product process per eligible transfer line.
        /// </summary>
        public StockProcessDTO StockTransferIn(int stockTransferId)
        {
            var stockTransfer = this.StockTransfers.GetItemById(stockTransferId, includes: new[] { "StockTransferLines.Product" });
            stockTransfer.Status = StockTransferStatus.TransferedIn;
            // The projection still captures product, quantity, cost, unit and serials, but only Id
            // is passed on below.
            var lines = stockTransfer.StockTransferLines.Where(x => x.ProductId.HasValue && x.Product.Type.HasFlag(ProductType.Physical) && x.Quantity.HasValue)
                .Select(x => new
                {
                    Id = x.Id,
                    ProductId = x.ProductId.Value,
                    Quantity = x.Quantity.Value,
                    UnitCost = x.UnitValue,
                    Unit = x.Unit,
                    Serials = x.Dynamic.GetProperty<List<string>>("Serials")
                }).ToList();

            // No stock check runs on this path. Each TransferIn process carries only the transfer
            // line id and an EntityLink, so product, quantity and stores are not supplied here.
            lines.ForEach(x =>
            {
                this.ProductProcessDTOs.Submit(new ProductProcessDTO
                {
                    Type = ProductProcessType.ProductStockTransferIn,
                    StockTransferLineId = x.Id,
                    EntityLink = EntityLinkCreator.GenerateLink(stockTransfer)
                });
            });

            stockTransfer = this.StockTransfers.Submit(stockTransfer);
            return new StockProcessDTO
            {
                Type = StockProcessType.TransferIn,
                StockDocumentId = stockTransfer.Id
            };
        }

        /// <summary>
        /// Marks a stock issue Processed and records each eligible line as a manual stock-out from
        /// the issue's store.
        /// </summary>
        public StockProcessDTO StockIssueProcessed(int stockIssueId)
        {
            // Lines are loaded with their Product so the filter below can test the Physical flag.
            var stockIssue = this.StockIssues.GetItemById(stockIssueId, includes: new[] { "StockIssueLines.Product" });
            stockIssue.Status = StockIssueStatus.Processed;
            // Issue lines are kept by the same rule as transfer lines: product id, physical
            // product and quantity.
            var lines = stockIssue.StockIssueLines.Where(x => x.ProductId.HasValue && x.Product.Type.HasFlag(ProductType.Physical) && x.Quantity.HasValue)
                .Select(x => new
                {
                    ProductId = x.ProductId.Value,
                    Quantity = x.Quantity.Value,
                    UnitCost = x.UnitValue,
                    Unit = x.Unit,
                    Serials = x.Dynamic.GetProperty<List<string>>("Serials")
                }).ToList();

            // Quantities and serials are checked against the issue's StoreId before any stock-out
            // is recorded.
            this.Container.Resolve<IProductStockService>().CheckStock(lines.Select(x => new StockUnit { ProductId = x.ProductId, Quantity = x.Quantity, StoreId = stockIssue.StoreId, Serials = x.Serials }).ToList());
            lines.ForEach(x =>
            {
                this.ProductProcessDTOs.Submit(new ProductProcessDTO
                {
                    ProductId = x.ProductId,
                    Type = ProductProcessType.StockIssue,
                    StockUnit = new StockUnit
                    {
                        Quantity = x.Quantity,
                        UnitValue = x.UnitCost,
                        Unit = x.Unit,
                        StoreId = stockIssue.StoreId,
                        Serials = x.Serials
                    },
                    DocLink = EntityLinkCreator.GenerateLink(stockIssue)
                });
            });

            // The issue and its Processed status are saved after all line processes are submitted.
            stockIssue = this.StockIssues.Submit(stockIssue);
            return new StockProcessDTO
            {
                Type = StockProcessType.Issue,
                StockDocumentId = stockIssue.Id
            };
        }

        /// <summary>
        /// Marks a stock receipt Processed and records each eligible line as a manual stock-in to
        /// the receipt's store.
        /// </summary>
        public StockProcessDTO StockReceiveProcessed(int stockReceiveId)
        {
            var stockReceive = this.StockReceives.GetItemById(stockReceiveId, includes: new[] { "StockReceiveLines.Product" });
            // A receipt already Processed returns at once with its id, so calling this again does
            // not submit its lines twice. No other handler here has such a guard.
            if (stockReceive.Status == StockReceiveStatus.Processed)
                return new StockProcessDTO { Type = StockProcessType.Receive, StockDocumentId = stockReceive.Id };
            stockReceive.Status = StockReceiveStatus.Processed;

            var lines = stockReceive.StockReceiveLines.Where(x => x.ProductId.HasValue && x.Product.Type.HasFlag(ProductType.Physical) && x.Quantity.HasValue)
                .Select(x => new
                {
                    ProductId = x.ProductId.Value,
                    Quantity = x.Quantity.Value,
                    UnitCost = x.UnitValue,
                    Unit = x.Unit,
                    Serials = x.Dynamic.GetProperty<List<string>>("Serials")
                }).ToList();

            // Unlike the issue path, incoming lines are recorded without a stock check.
            lines.ForEach(x =>
            {
                this.ProductProcessDTOs.Submit(new ProductProcessDTO
                {
                    ProductId = x.ProductId,
                    Type = ProductProcessType.StockReceive,
                    StockUnit = new StockUnit
                    {
                        Quantity = x.Quantity,
                        UnitValue = x.UnitCost,
                        Unit = x.Unit,
                        StoreId = stockReceive.StoreId,
                        Serials = x.Serials
                    },
                    DocLink = EntityLinkCreator.GenerateLink(stockReceive)
                });
            });

            // The receipt is saved with its Processed status after its lines are recorded.
            stockReceive = this.StockReceives.Submit(stockReceive);
            return new StockProcessDTO
            {
                Type = StockProcessType.Receive,
                StockDocumentId = stockReceive.Id
            };
        }

        public StockProcessDTO PurchaseOrderStockReceived(int purchaseOrderId)
        {
            // Lines and their products are included because received filters on Product.Type.
            var purchaseOrder = this.PurchaseOrders.GetItemById(purchaseOrderId, includes: new[] { "PurchaseOrderLines.Product" });
            // The helper sets the status and submits the line processes but does not save, so the
            // order is saved on the next line.
            var result = this.received(purchaseOrder);
            result = this.PurchaseOrders.Submit(result);
            return new StockProcessDTO
            {
                Type = StockProcessType.Purchase,
                StockDocumentId = result.Id
            };
        }

        /// <summary>
        /// Sets the order to Received and records an intake for each stock line at the converted
        /// cost. It does not save the order, which is left to the caller.
        /// </summary>
        private PurchaseOrder received(PurchaseOrder model)
        {
            model.Status = PurchaseOrderStatus.Received;

            // Order lines are kept by the same product id, physical product and quantity rule.
            var lines = model.PurchaseOrderLines.Where(x => x.ProductId.HasValue && x.Product.Type.HasFlag(ProductType.Physical) && x.Quantity.HasValue)
                .Select(x => new
                {
                    ProductId = x.ProductId.Value,
                    Quantity = x.Quantity.Value,
                    UnitCost = x.UnitValue,
                    Unit = x.Unit,
                    Serials = x.Dynamic.GetProperty<List<string>>("Serials")
                }).ToList();

            lines.ForEach(x =>
            {
                // The full Product entity is loaded and passed as Product, where the transfer and
                // issue paths pass only ProductId.
                var product = this.Products.GetItem(x.ProductId.ToString());
                // The unit cost is multiplied by the order currency Rate, and a rate of 0 counts
                // as 1. For example, a cost of 5 at Rate 3.5 gives 17.5, and at Rate 0 stays 5.
                this.ProductProcessDTOs.Submit(new ProductProcessDTO
                {
                    Product = product,
                    Type = ProductProcessType.Purchase,
                    StockUnit = new StockUnit
                    {
                        Quantity = x.Quantity,
                        UnitValue = x.UnitCost * (model.Currency.Rate == 0 ? 1 : model.Currency.Rate),
                        Unit = x.Unit,
                        StoreId = model.StoreId,
                        Serials = x.Serials
                    },
                    DocLink = EntityLinkCreator.GenerateLink(model)
                });
            });

            // Returns the same instance it changed.
            return model;
        }

        /// <summary>
        /// Completes the note and records an intake for its lines into the note's store, then
        /// decides whether the purchase order is Receiving or Received. It does not save the note,
        /// which is left to the caller.
        /// </summary>
        private GoodsReceivedNote received(GoodsReceivedNote model)
        {
            model.Status = GoodsReceivedNoteStatus.Received;
            // Every note first sets its purchase order to Receiving. The check below raises it to
            // Received only once all quantities are covered.
            model.PurchaseOrder.Status = PurchaseOrderStatus.Receiving;
            // The purchase order is reached through the note and is not submitted separately in
            // this class. It is marked modified here after its status change.
            model.PurchaseOrder.EntityHandler.MarkAsModified();
            // Note lines must also link to a purchase order line, because the cost used is
            // PurchaseOrderLine.UnitValue rather than a value on the note line.
            var lines = model.GoodsReceivedNoteLines.Where(
                x => x.ProductId != null && x.Product.Type.HasFlag(ProductType.Physical) && x.Quantity != null && x.PurchaseOrderLine != null)
                .Select(x => new
                {
                    ProductId = x.ProductId.Value,
                    Quantity = x.Quantity.Value,
                    UnitCost = x.PurchaseOrderLine.UnitValue,
                    Unit = x.Unit,
                    Serials = x.Dynamic.GetProperty<List<string>>("Serials")
                }).ToList();

            lines.ForEach(x =>
            {
                // The full product is loaded per line, as in the purchase order path.
                var product = this.Products.GetItem(x.ProductId.ToString());
                // The cost is converted with the purchase order's currency, again counting a rate
                // of 0 as 1. Stock goes into the note's StoreId, not the order's.
                this.ProductProcessDTOs.Submit(new ProductProcessDTO
                {
                    Product = product,
                    Type = ProductProcessType.Purchase,
                    StockUnit = new StockUnit
                    {
                        Quantity = x.Quantity,
                        UnitValue = x.UnitCost * (model.PurchaseOrder.Currency.Rate == 0 ? 1 : model.PurchaseOrder.Currency.Rate),
                        Unit = x.Unit,
                        StoreId = model.StoreId,
                        Serials = x.Serials
                    },
                    DocLink = EntityLinkCreator.GenerateLink(model)
                });
            });

            // The purchase order is received only when every note line satisfies ReceivedQuantity
            // + Quantity == PurchasedQuantity, with nulls read as 0. For example, 6 already
            // received plus 4 on this note against 10 purchased matches, but 6 + 3 against 10
            // leaves the order at Receiving. All() also counts lines the stock filter above
            // skipped. It returns true for a note with no lines, so an empty note receives the
            // whole order.
            var received = model.GoodsReceivedNoteLines.All(x => x.ReceivedQuantity.GetValueOrDefault() + x.Quantity.GetValueOrDefault() == x.PurchasedQuantity.GetValueOrDefault());
            if (received)
            {
                model.PurchaseOrder.Status = PurchaseOrderStatus.Received;
            }

            return model;
        }

        public StockProcessDTO GoodsReceived(int goodsReceivedNoteId)
        {
            // The note service is resolved from Container on each call rather than injected.
            var goodsReceivedNoteService = this.Container.Resolve<IServiceBase<GoodsReceivedNote>>();
            // PurchaseOrderLine, Product and PurchaseOrder are included because received reads
            // each of them.
            var goodsReceivedNote = goodsReceivedNoteService.GetItemById(goodsReceivedNoteId, includes: new[] { "GoodsReceivedNoteLines.PurchaseOrderLine", "GoodsReceivedNoteLines.Product", "PurchaseOrder" });
            var result = this.received(goodsReceivedNote);
            // The helper leaves saving to this method, so the note and its changed purchase order
            // are submitted here.
            result = goodsReceivedNoteService.Submit(result);

            return new StockProcessDTO
            {
                Type = StockProcessType.GoodsReceive,
                StockDocumentId = result.Id
            };
        }

        /// <summary>
        /// The parameter is named invoiceId, but it is used as the delivery note id.
        /// </summary>
        private StockProcessDTO GoodsDeliverd(int invoiceId)
        {
            // InvoiceLine is included because each movement's unit value comes from the invoice
            // line, not the delivery line.
            var model = this.DeliveryNote.GetItemById(invoiceId, includes: new[] { "DeliveryNoteLines.Product", "DeliveryNoteLines.InvoiceLine" });
            model.Status = DeliveryNoteStatus.Delivered;

            // Delivery notes record stock movements only when inventory is enabled in
            // CRMConfiguration. With it off, the note is still marked Delivered and saved. The
            // transfer, issue, receipt, purchase order and goods received paths do not read this
            // flag.
            if (this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Inventory.Enable))
            {
                // Kept lines follow the same rule as elsewhere. x.InvoiceLine.UnitValue is read
                // for each kept line, so those lines need an invoice line.
                var lines = model.DeliveryNoteLines.Where(x => x.ProductId.HasValue && x.Product.Type.HasFlag(ProductType.Physical) && x.Quantity.HasValue)
                    .Select(x => new
                    {
                        ProductId = x.ProductId.Value,
                        Quantity = x.Quantity.Value,
                        Unit = x.Unit,
                        UnitPrice = x.InvoiceLine.UnitValue,
                        Serials = x.Dynamic.GetProperty<List<string>>("Serials")
                    }).ToList();

                // CheckStock is passed sale: true on this path, unlike the transfer and issue
                // checks.
                this.Container.Resolve<IProductStockService>().CheckStock(lines.Select(x => new StockUnit { ProductId = x.ProductId, Quantity = x.Quantity, StoreId = model.StoreId, Serials = x.Serials }).ToList(), sale: true);
                lines.ForEach(x =>
                {
                    // The full product is loaded per line and passed as Product on the Sales
                    // process.
                    var product = this.Products.GetItem(x.ProductId.ToString());
                    this.ProductProcessDTOs.Submit(new ProductProcessDTO
                    {
                        Product = product,
                        Type = ProductProcessType.Sales,
                        StockUnit = new StockUnit
                        {
                            Quantity = x.Quantity,
                            Unit = x.Unit,
                            StoreId = model.StoreId,
                            Serials = x.Serials,
                            UnitValue = x.UnitPrice
                        },
                        DocLink = EntityLinkCreator.GenerateLink(model)
                    });
                });
            }

            // The note is saved as Delivered whether or not inventory is enabled.
            model = this.DeliveryNote.Submit(model);
            return new StockProcessDTO
            {
                Type = Grassland.Enterprise.Domain.DTO.StockProcessType.Delivered,
                StockDocumentId = model.Id
            };
        }

        /// <summary>
        /// Closes a credit note and, when inventory is enabled, returns its physical lines to the
        /// note's store as SalesReturn processes.
        /// </summary>
        private StockProcessDTO CreditNoteGoodsReturned(int creditNoteId)
        {
            // Loads through GetItem with the id as a string. Invoice is included because each
            // return is linked to it as BaseDoc.
            var model = this.CreditNote.GetItem(creditNoteId.ToString(), includes: new[] { "CreditNoteLines.Product", "Invoice" });
            // The note is set to Closed whether or not any stock movement follows.
            model.Status = CreditNoteStatus.Closed;

            // Reads the same inventory flag as the delivery path.
            if (this.ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Inventory.Enable))
            {
                // No unit value is captured, so the SalesReturn stock units carry only quantity,
                // unit, store and serials.
                var lines = model.CreditNoteLines.Where(x => x.ProductId.HasValue && x.Product.Type.HasFlag(ProductType.Physical) && x.Quantity.HasValue)
                    .Select(x => new
                    {
                        ProductId = x.ProductId.Value,
                        Quantity = x.Quantity.Value,
                        Unit = x.Unit,
                        Serials = x.Dynamic.GetProperty<List<string>>("Serials")
                    }).ToList();

                // The invoice link is built once and shared by every line's process.
                var baseDoc = EntityLinkCreator.GenerateLink(model.Invoice);
                lines.ForEach(x =>
                {
                    // Returned goods are recorded without a stock check, as in the receipt path.
                    this.ProductProcessDTOs.Submit(new ProductProcessDTO
                    {
                        ProductId = x.ProductId,
                        Type = ProductProcessType.SalesReturn,
                        StockUnit = new StockUnit
                        {
                            Quantity = x.Quantity,
                            Unit = x.Unit,
                            StoreId = model.StoreId,
                            Serials = x.Serials
                        },
                        BaseDoc = baseDoc,
                        DocLink = EntityLinkCreator.GenerateLink(model)
                    });
                });
            }

            // The credit note is saved as Closed after any return processes are submitted.
            model = this.CreditNote.Submit(model);
            return new StockProcessDTO
            {
                Type = StockProcessType.CreditNoteReceived,
                StockDocumentId = model.Id
            };
        }
    }
}
