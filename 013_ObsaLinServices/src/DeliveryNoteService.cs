/*
 * Builds, posts and cancels delivery notes made from invoices, and records the stock movements
 * that follow. PrepareDeliveryNote copies an invoice's header and lines into an unsaved Open note.
 * On each line, the ordered quantity is cut by approved or received credit note lines, and the
 * delivered quantity is summed from earlier Delivered notes. Delivered checks stock when inventory
 * is enabled, saves the note through Submit and then posts one Sales process per physical line.
 * Submit compares the stored status with the incoming one, so a change from Delivered to Canceled
 * returns stock through cancelDeliveryNote.
 */
using ObsaLin.Common;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Services;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Services
{
    /// <summary>
    ///  发货单服务类
    /// </summary>
    public class DeliveryNoteService
        : ObsaLinService<DeliveryNote>, IDeliveryNoteService, IDeliveryNoteStockService
    {
        /// <summary>
        ///  发票的服务接口
        /// </summary>
        /// <value>发票的服务接口</value>
        [Dependency]
        public IServiceBase<Invoice> Invoices { get; set; }

        /// <summary>
        ///  客户的服务接口
        /// </summary>
        /// <value>客户的服务接口</value>
        [Dependency]
        public IServiceBase<Customer> Customers { get; set; }

        /// <summary>
        ///  配置管理器
        /// </summary>
        /// <value>配置管理器</value>
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        ///  产品加工过程DTO
        /// </summary>
        /// <value>产品加工过程DTO</value>
        [Dependency]
        public IServiceBase<ProductProcessDTO> ProductProcessDTOs { get; set; }

        /// <summary>
        ///  产品服务
        /// </summary>
        /// <value>产品服务</value>
        [Dependency]
        public ProductService Products  { get; set; }


        /// <summary>
        ///  提交发货单
        /// </summary>
        /// <param name="model">发货单</param>
        /// <returns>发货单</returns>
        public override DeliveryNote Submit(DeliveryNote model)
        {
            // Save the note first so the status is stored before any stock is returned. Only a
            // submit that moves a Delivered note to Canceled triggers the return.
            var stored = model.Id > 0 ? GetItemById(model.Id) : null;
            // A new note (Id not above 0) or one not found leaves previousStatus null, so the
            // check below cannot match and nothing is returned to stock on a first save.
            DeliveryNoteStatus? previousStatus = stored == null ? default(DeliveryNoteStatus?) : stored.Status;
            var rst = base.Submit(model);
            // The incoming status is tested against the stored one. Canceling a note that was
            // still Open posts nothing, since in this class only Delivered posts Sales processes.
            if (model.Status == DeliveryNoteStatus.Canceled && previousStatus == DeliveryNoteStatus.Delivered)
            {
                cancelDeliveryNote(model.Id);
            }
            return rst;
        }

        /// <summary>
        ///  准备发货单
        /// </summary>
        /// <param name="invoiceId">发票Id</param>
        /// <returns>发货单</returns>
        public DeliveryNote PrepareDeliveryNote(int invoiceId)
        {
            // The invoice is loaded with its lines' delivery notes and its credit notes because
            // PrepareDeliveryNoteLine reads invoiceLine.Invoice.CreditNotes and each delivery note
            // line's DeliveryNote.Status.
            var invoice = Invoices.GetItem(invoiceId.ToString(),"InvoiceLines.DeliveryNoteLines.DeliveryNote","CreditNotes");

            // The customer record is read only when the invoice names one. Without it the note
            // takes the invoice's CustomerName and its CustomerId stays null.
            Customer customer = null;
            if (invoice.CustomerId != null)
            {
                customer = Customers.GetItem(invoice.CustomerId.Value.ToString());
            }

            // The note is returned unsaved with status Open; a caller must Submit it before
            // Delivered can load it by Id.
            var rst = new DeliveryNote()
            {
                // 订单号
                OrderNo = invoice.OrderNo,
                // 客户名称
                CustomerName = customer == null ? invoice.CustomerName : customer.Name,       
                // 客户地址
                BillTo = invoice.BillTo,
                // 送往地址
                ShipTo = invoice.ShipTo,
                // 客戶联系人
                CustomerContact = invoice.CustomerContactPerson,
                CustomerId = (customer == null ? default(int?) : customer.Id),
                CustomerFax = invoice.CustomerFax,
                CustomerPhone = invoice.CustomerPhone,
                CustomerEmail = invoice.CustomerEmail,
                InvoiceId = invoice.Id,
                INVID = invoice.DocumentId,
                Status = DeliveryNoteStatus.Open,
            };


            // 把发票的所有发票单行，一一转化为发货单行对象
            foreach (var invoiceLine in invoice.InvoiceLines)
            {
                var dnl = PrepareDeliveryNoteLine(invoiceLine);
                rst.DeliveryNoteLines.Add(dnl);

                // Serials stored on the invoice line are copied so Delivered can later pass them
                // to the stock check and the Sales process.
                if (invoiceLine.Dynamic.ContainsProperty("Serials"))
                {
                    dnl.Dynamic.SetProperty("Serials", invoiceLine.Dynamic.GetProperty<List<string>>("Serials"));
                }
            }

            // Lines are numbered by position in insertion order, so three invoice lines get Order
            // 0, 1 and 2.
            rst.DeliveryNoteLines.ToList().ForEach(x => x.Order = rst.DeliveryNoteLines.ToList().IndexOf(x));
            return rst;
        }

        /// <summary>
        ///  准备发货单行
        /// </summary>
        /// <param name="invoiceLine">发票单行</param>
        /// <returns>发货单行</returns>
        public DeliveryNoteLine PrepareDeliveryNoteLine(InvoiceLine invoiceLine)
        {
            // QuantityOrdered starts at the full invoice quantity, and Quantity is left unset for
            // the caller to fill.
            var rst = new DeliveryNoteLine()
            {
                InvoiceLineId = invoiceLine.Id,
                ProductId = invoiceLine.ProductId,
                QuantityOrdered = invoiceLine.Quantity,
            };

            // Lines without a product keep the full invoice quantity, because credit note lines
            // are matched only by ProductId.
            if (invoiceLine.ProductId != null)
            {
                // This sums credit note lines for the same product across every credit note on the
                // invoice. Only Approved or Received credit notes count. For example, 10 ordered
                // minus credit lines of 2 and 1 gives 7.
                var ql = invoiceLine.Invoice.CreditNotes
                    .Where(x => x.Status == CreditNoteStatus.Approved || x.Status == CreditNoteStatus.Received)
                    .SelectMany(x => x.CreditNoteLines.Where(y => y.ProductId != null && y.ProductId.Value == invoiceLine.ProductId.Value))
                    .Sum(x => x.Quantity);

                rst.QuantityOrdered -= ql;
            }

            // Only lines on notes already Delivered count; Open or Canceled notes add nothing. For
            // example, earlier deliveries of 3 and 2 give 5.
            rst.QuantityDelivered = invoiceLine.DeliveryNoteLines.Where(x => x.DeliveryNote.Status == DeliveryNoteStatus.Delivered)
                .Sum(x => x.Quantity);

            // Descriptive fields are copied from the invoice line unchanged.
            rst.Item = invoiceLine.Item;
            rst.Description = invoiceLine.Description;
            rst.No = invoiceLine.No;
            rst.Unit = invoiceLine.Unit;
            return rst;
        }

        /// <summary>
        ///  出库过账
        /// </summary>
        /// <param name="deliveryNoteId">出库单Id</param>
        /// <returns>出库单</returns>
        public DeliveryNote Delivered(int deliveryNoteId)
        {
            // Product and InvoiceLine are included because the filter below reads Product.Type and
            // the projection reads InvoiceLine.UnitValue.
            var rst = GetItem(deliveryNoteId.ToString(),"DeliveryNoteLines.Product","DeliveryNoteLines.InvoiceLine");
            // Posting a note that is already Delivered returns it untouched, so its stock is not
            // issued twice.
            if (rst.Status == DeliveryNoteStatus.Delivered)
            {
                return rst;
            }

            // The status changes only in memory here and is saved by Submit after the stock check.
            rst.Status = DeliveryNoteStatus.Delivered;

            // Inventory counts as enabled only when the setting is exactly true; an unset value
            // turns stock handling off.
            var issueStock = ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Inventory.Enable) == true;
            // A line issues stock only when inventory is on and the line has a product flagged
            // Physical and a quantity. Service lines and lines without a quantity issue nothing.
            var descLines = rst.DeliveryNoteLines.Where(x=>issueStock && x.ProductId.HasValue && x.Product.Type.HasFlag(ProductType.Physical) && x.Quantity.HasValue)
                .Select(x=>new{
                    ProductId = x.ProductId.Value,   
                    Unit = x.Unit,
                    Quantity = x.Quantity.Value,
                    Serials = x.Dynamic.GetProperty<List<string>>("Serials"),
                    UnitPrice =x.InvoiceLine.UnitValue
                })
                .ToList();
            // A note the stock check refuses is not saved Delivered.
            if (issueStock)
                Container.Resolve<IProductStockService>().CheckStock(descLines.Select(x => new StockUnit { ProductId = x.ProductId, Quantity = x.Quantity, StoreId = rst.StoreId, Serials = x.Serials }).ToList(), sale: true);

            // Submit sees the new Delivered status, so its cancel branch does not run here.
            rst = Submit(rst);

            if (issueStock)
            {
                descLines.ForEach
                (
                    x =>
                    {
                        // Each qualifying line gets its own Sales process, posted after the note
                        // is saved. The process carries the note's store, the line's serials and
                        // the invoice line's unit value, and DocLink ties it back to the note.
                        var product = Products.GetItem(x.ProductId.ToString());

                        this.ProductProcessDTOs.Submit
                        (
                            new ProductProcessDTO()
                            {
                                Type = (ProductProcessType.Sales),
                                Product = product,
                                StockUnit = new StockUnit()
                                {
                                    Quantity = x.Quantity,
                                    Unit = x.Unit,
                                    StoreId = rst.StoreId,
                                    Serials = x.Serials,
                                    UnitValue = x.UnitPrice
                                },
                                DocLink = EntityLinkCreator.GenerateLink(rst)
                            }
                        );
                    }
                );
                
            }

            // The note as returned by Submit is handed back.
            return rst;
        }

        /// <summary>
        /// Delivers what is still owed on an invoice: a delivery note of each line's remaining
        /// quantity (ordered, less credited and delivered) is saved and posted as Delivered.
        /// Nothing is made when nothing remains.
        /// </summary>
        public void CompleteBackOrder(int invoiceId)
        {
            // The note is built from the invoice's current credits and deliveries, so it reflects
            // everything posted so far.
            var note = PrepareDeliveryNote(invoiceId);
            note.DeliveryNoteLines.ToList().ForEach(x =>
            {
                // The remaining amount is ordered less delivered, with nulls read as 0. For
                // example, 10 ordered less 3 credited gives 7, and after 5 delivered the line gets
                // Quantity 2. Balance is zeroed on every line.
                x.Quantity = x.QuantityOrdered.GetValueOrDefault() - x.QuantityDelivered.GetValueOrDefault();
                x.Balance = 0;
            });
            // If no line has a positive quantity, no note is saved. Otherwise lines with zero
            // quantity stay on the note beside the positive ones.
            if (!note.DeliveryNoteLines.Any(x => x.Quantity > 0))
                return;

            // The note is saved first so it has an Id, since Delivered reloads it by that Id.
            note = Submit(note);
            Delivered(note.Id);
        }

        /// <summary>
        ///  取消发货单，退回库存
        /// </summary>
        /// <param name="deliveryNoteId">出库单Id</param>
        private void cancelDeliveryNote(int deliveryNoteId)
        {
            // Stock is returned only when both inventory and the return-stock setting are on;
            // otherwise canceling leaves stock as it is.
            if (ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Inventory.Enable) == true &&
                ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Delivering.ReturnStock) == true)
            {
                // InvoiceLine is included so each returned unit keeps the unit value it was sold
                // at.
                var deliveryNote = this.GetItemById(deliveryNoteId, "DeliveryNoteLines.InvoiceLine");

                // Under perpetual inventory, each physical line with a product and a quantity gets
                // a SalesReturn process. The Physical flag is checked by fetching each product by
                // Id rather than through a loaded navigation property.
                if (ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Inventory.Type) == InventoryConfigurationType.Perpetual)
                {
                    var descLines = deliveryNote.DeliveryNoteLines.Where(x => x.ProductId != null && x.Quantity != null)
                        .Where(x =>
                        {
                            if (x.ProductId != null)
                            {
                                var product = Products.GetItemById(x.ProductId);
                                if (product.Type.HasFlag(ProductType.Physical))
                                {
                                    return true;
                                }
                            }
                            return false;
                        })
                        .Select(x => new
                        {
                            ProductId = x.ProductId.Value,
                            Unit = x.Unit,
                            Quantity = x.Quantity.Value,
                            Serials = x.Dynamic.GetProperty<List<string>>("Serials"),
                            UnitPrice = x.InvoiceLine.UnitValue
                        })
                        .ToList();

                    descLines.ForEach
                    (
                        x =>
                        {
                            var product = Products.GetItem(x.ProductId.ToString());

                           // This mirrors the Sales entry posted by Delivered, with the same
                           // quantity, unit, store, serials and unit value, but sets ProductId
                           // rather than Product.
                           ProductProcessDTOs.Submit
                            (
                                new ProductProcessDTO()
                                {
                                    Type = ProductProcessType.SalesReturn,                                   
                                    ProductId = x.ProductId,                                  
                                    StockUnit = new StockUnit()
                                    {
                                        Quantity = x.Quantity,
                                        Unit = x.Unit,
                                        StoreId = deliveryNote.StoreId,
                                        Serials = x.Serials,
                                        UnitValue=x.UnitPrice                                    
                                    },
                                    DocLink=EntityLinkCreator.GenerateLink(deliveryNote)
                                }
                            );
                        }
                    );
                }

                // Under instant inventory, a single VoidReturn linked to the note is posted, with
                // no per-line stock units. The two inventory-type checks are independent and each
                // reads the configuration again.
                if (ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Inventory.Type) == InventoryConfigurationType.Instant)
                {
                    ProductProcessDTOs.Submit
                    (
                        new ProductProcessDTO()
                        {
                            Type = ProductProcessType.VoidReturn,
                            DocLink = EntityLinkCreator.GenerateLink(deliveryNote)
                        }
                    );
                }
            }
        }
    }
}
