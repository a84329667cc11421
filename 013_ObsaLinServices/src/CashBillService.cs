/*
 * Saves cash bills and ties each save to the linked sales order, stock movements and an
 * integration record. Submit reads the stored status, optionally checks stock for a new bill, and
 * saves through the base service. It then closes the linked sales order, books outbound stock for
 * new bills, returns stock when the bill moves to Canceled, and records a linked integration
 * document. SubmitCore runs during the save: it prepares the line and receipt rows and builds the
 * money summary. Configuration flags are read fresh on each call, and they decide which steps run.
 */
using AutoMapper;
using ObsaLin.Common;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Services;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Services
{
    /// <summary>
    /// Each service below carries a Unity [Dependency] attribute, so it is set when this class is
    /// resolved through the container; a plain new instance leaves them null.
    /// </summary>
    public class CashBillService : ServiceBase<CashBill>
    {
        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor { get; set; }
        [Dependency]
        public ReportSummaryProcessor SummaryProcessor { get; set; }
        [Dependency]
        public IServiceBase<Currency> Currencies { get; set; }
        [Dependency]
        public IServiceBase<TaxTable> TaxTables { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public IServiceBase<ProductProcessDTO> ProductProcessDTOs { get; set; }
        [Dependency]
        public IServiceBase<Product> Products { get; set; }
        [Dependency]
        public IServiceBase<SalesOrder> SalesOrders { get; set; }

        /// <summary>
        /// Stamps every line and receipt with the bill's Id. A row with Id 0 is marked Added and
        /// any other row Modified; for example, Id 0 becomes an insert and Id 7 an update.
        /// </summary>
        protected override void SubmitCore(IGrasslandDataContext entities, CashBill model)
        {
            model.CashBillLines.ToList()
                .ForEach(x => 
                {
                    x.CashBillId = model.Id;
                    if (x.Id == 0)
                        x.EntityHandler.MarkAsAdded();
                    else
                        x.EntityHandler.MarkAsModified();
                });
            model.CashBillReceipts.ToList()
                .ForEach(x =>
                {
                    x.CashBillId = model.Id;
                    if (x.Id == 0)
                        x.EntityHandler.MarkAsAdded();
                    else
                        x.EntityHandler.MarkAsModified();
                });
            // A bill with no lines gets no summary here, and its Dynamic data is not serialized by
            // this method.
            if (model.CashBillLines.Any())
            {
                prepareSummary(model);
                // Line Dynamic data, which carries the Serials read back in deliverCashBill and
                // voidCashBill, is serialized before the base save stores the bill.
                model.CashBillLines.ToList().ForEach(x => x.Dynamic.Serialize());
                model.Dynamic.Serialize();
            }
            base.SubmitCore(entities, model);
        }
        /// <summary>
        /// Builds the summary only while Summary is null. A bill that already has one keeps it on
        /// later saves, even when its lines change.
        /// </summary>
        private void prepareSummary(CashBill model)
        {
            if (model.Summary == null)
            {
                // With no TaxTableUsedId, or an id that finds no table, SummaryProcessor keeps
                // whatever TaxChargeProcessor it already held from earlier calls.
                if (model.TaxTableUsedId != null)
                {
                    var taxTable = this.TaxTables.GetItem(model.TaxTableUsedId.Value.ToString());
                    if (taxTable != null)
                    {
                        this.SummaryProcessor.TaxChargeProcessor = new GrasslandTaxChargeProcessor();
                        this.SummaryProcessor.TaxChargeProcessor.SetSettings(taxTable.Settings);
                    }
                }
                var so = model.SalesOrderId != null ? this.SalesOrders.GetItemById(model.SalesOrderId) : null;
                // A linked sales order's final-amount total is passed as the deposit for the
                // summary; with no linked order no deposit is applied.
                decimal? discount = so == null ? null : so.Summary.LastOrDefault(x => x.FinalAmount).Total;
                // Lines are passed as ITaxable together with the foreign currency id; the deposit
                // is null when there is no linked order.
                var items = this.SummaryProcessor.GetSummary(model.Currency.ForeignCurrencyId, model.CashBillLines.ToList<ITaxable>(), deposit: discount);
                model.Summary = items;
                // The bill total is the Total of the last FinalAmount row, or 0 when that Total is
                // null; Last throws if no row is marked FinalAmount.
                model.Currency.Total = items.Last(x => x.FinalAmount).Total.GetValueOrDefault();
                // A ForeignCurrencyId of 0 skips the currency lookup and conversion, so the total
                // stays as computed.
                if (model.Currency.ForeignCurrencyId != 0)
                {
                    var currency = this.Currencies.GetItem(model.Currency.ForeignCurrencyId.ToString());
                    this.CurrencyProcessor.ProcessCurrency(model.Currency.Total, model.Currency, currency);
                }
            }
        }
        /// <summary>
        /// Returns stock for a voided bill only when both Inventory.Enable and CashBill.ReturnStock
        /// are on. It reloads the bill with its lines from storage rather than using the submitted
        /// model.
        /// </summary>
        private void voidCashBill(int cashBillId)
        {
            if (this.ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Inventory.Enable))
            {
                if (this.ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CashBill.ReturnStock))
                {
                    var cb = this.GetItemById(cashBillId, "CashBillLines");
                    if (this.ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Inventory.Type) == InventoryConfigurationType.Perpetual)
                    {
                        // 如果是动态合计库存
                        var data = (from x in cb.CashBillLines
                                    where x.ProductId != null && x.Quantity != null && this.Products.GetItemById(x.ProductId.Value).Type.HasFlag(ProductType.Physical)
                                    select new
                                    {
                                        ProductId = x.ProductId.Value,
                                        Quantity = x.Quantity.Value,
                                        Unit = x.Unit,
                                        UnitPrice = x.UnitValue,
                                        Serials = x.Dynamic.GetProperty<List<string>>("Serials")
                                    }).ToList();
                        // Each physical line becomes its own SalesReturn movement into the bill's
                        // store, with the line's unit value and serials and a link back to the
                        // bill.
                        data.ForEach(x =>
                        {
                            var product = this.Products.GetItem(x.ProductId.ToString());
                            this.ProductProcessDTOs.Submit(new ProductProcessDTO
                            {
                                Type = ProductProcessType.SalesReturn,
                                ProductId = x.ProductId,
                                StockUnit = new StockUnit
                                {
                                    Quantity = x.Quantity,
                                    Unit = x.Unit,
                                    StoreId = cb.StoreId,
                                    Serials = x.Serials,
                                    UnitValue = x.UnitPrice
                                },
                                DocLink = EntityLinkCreator.GenerateLink(cb)
                            });
                        });
                    }
                    else
                    {
                        // 如果是定期盘点
                        this.ProductProcessDTOs.Submit(new ProductProcessDTO
                        {
                            Type = ProductProcessType.VoidReturn,
                            DocLink = EntityLinkCreator.GenerateLink(cb)
                        });
                    }
                }
            }
        }
        /// <summary>
        /// The order of steps matters: the prior status must be read before the save overwrites it,
        /// and stock delivery uses the saved result.
        /// </summary>
        public override CashBill Submit(CashBill model)
        {
            // An Id of 0 marks a bill not yet stored; only such bills get the stock check,
            // delivery and integration record.
            bool isNew = model.Id == 0;
            // The status stored before this save, so that a bill already void is not voided again.
            CashBillStatus? previousStatus = isNew ? default(CashBillStatus?) : this.GetItemById(model.Id).Status;
            // A new bill the stock check refuses is not stored.
            if (this.ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CashBill.ProcessInventory) && isNew)
                this.deliverCashBill(model, check: true);
            // The stock check has already run, so a refused new bill never reaches this save.
            var result = base.Submit(model);
            // Saving a bill always marks its linked sales order Closed, on new saves and on
            // later edits alike.
            var so = model.SalesOrderId != null ? this.SalesOrders.GetItemById(model.SalesOrderId) : null;
            if (so != null)
            {
                so.Status = SalesOrderStatus.Closed;
                this.SalesOrders.Submit(so);
            }
            // Outbound stock is booked once, on first save only, from the saved result; later
            // edits change no stock even if quantities differ.
            if (this.ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.CashBill.ProcessInventory))
            {
                if (isNew)
                    this.deliverCashBill(result);
            }
            // Only a save that moves the bill to Canceled returns its stock; saving an already voided
            // bill again returns nothing.
            if (model.Status == CashBillStatus.Canceled && previousStatus != CashBillStatus.Canceled)
            {
                // voidcashbill
                voidCashBill(model.Id);
            }
            // Needs SystemIntegration.Enable, a new bill and a LinkedDocumentId in Dynamic. The
            // record takes that id with the bill's document id, total and updating user.
            if (this.ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.SystemIntegration.Enable))
            {
                if(isNew && model.Dynamic.ContainsProperty("LinkedDocumentId"))
                {
                    // The integration service is resolved from the container at call time, not
                    // injected like the others.
                    var cbService = this.Container.Resolve<IServiceBase<SystemIntegrationDocument>>();
                    SystemIntegrationDocument cb = new SystemIntegrationDocument
                    {
                        Id = model.Dynamic.GetProperty<int>("LinkedDocumentId"),
                        SystemDocumentName = model.Document.DocumentId,
                        Price = model.Currency.Total,
                        PaidBy = model.Audit.UpdatedBy
                    };
                    cbService.Submit(cb);
                }
            }
            // Returns the base save result; the sales order, stock and integration changes above
            // are not part of it.
            return result;
        }

        /// <summary>
        /// Books an outbound stock movement for each stock-tracked line, taking it from the bill's
        /// store at the line's unit value and carrying its serials. With check, the lines are only
        /// checked against the stock, all together.
        /// </summary>
        private void deliverCashBill(CashBill cashBill, bool check = false)
        {
            // With inventory disabled, neither the check nor the delivery does anything.
            if (this.ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Inventory.Enable))
            {
                var data = (from x in cashBill.CashBillLines
                            where x.ProductId != null && x.Quantity != null && this.Products.GetItemById(x.ProductId.Value).Type.HasFlag(ProductType.Physical)
                            select new
                            {
                                ProductId = x.ProductId.Value,
                                Quantity = x.Quantity.Value,
                                Unit = x.Unit,
                                UnitPrice = x.UnitValue,
                                Serials = x.Dynamic.GetProperty<List<string>>("Serials")
                            }).ToList();
                if (check)
                {
                    // The check sends all lines in one call with sale: true, without unit or unit
                    // value, then returns before any movement is booked.
                    this.Container.Resolve<IProductStockService>().CheckStock(data.Select(x => new StockUnit { ProductId = x.ProductId, Quantity = x.Quantity, StoreId = cashBill.StoreId, Serials = x.Serials }).ToList(), sale: true);
                    return;
                }
                // Each line is booked as a Sales movement with its Product loaded and the bill's
                // StoreId; one ProductProcessDTO is submitted per line.
                data.ForEach(x =>
                {
                    var product = this.Products.GetItem(x.ProductId.ToString());
                    this.ProductProcessDTOs.Submit(new ProductProcessDTO
                    {
                        Product = this.Products.GetItemById(x.ProductId),
                        Type = ProductProcessType.Sales,
                        StockUnit = new StockUnit
                        {
                            Quantity = x.Quantity,
                            Unit = x.Unit,
                            StoreId = cashBill.StoreId,
                            Serials = x.Serials,
                            UnitValue = x.UnitPrice
                        },
                        DocLink = EntityLinkCreator.GenerateLink(cashBill)
                    });
                });
            }
        }
    }
}
