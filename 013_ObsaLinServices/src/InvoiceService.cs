/*
 * Handles saving invoices and the stock, tax and currency work that goes with each save. Submit
 * works out whether the invoice is new and loads its stored lines, runs an optional stock check,
 * then saves through the base service, which calls SubmitCore. SubmitCore fixes up lines and
 * sales-order links and builds the tax summary. After the save, Submit delivers stock, returns it
 * through voidInvoice, or does both, as the configuration flags and the invoice status require. It
 * can also record a system-integration document. The recurring-invoice methods read and update the
 * list of generated invoices kept in the invoice's dynamic data.
 */
using System;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;
using Grassland.Domain;
using Grassland.Foundation;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain.DTO;
using ObsaLin.Common;
using Grassland.Services;


namespace ObsaLin.Services
{
    public class InvoiceService : ObsaLinService<Invoice>, IInvoiceService
    {
        /// <summary>
        /// The Unity container fills each of these properties after the service is built, so none
        /// of them is set inside a constructor.
        /// </summary>
        [Dependency]
        public GrasslandCurrencyProcessor CurrencyProcessor
        {
            get;
            set;
        }

        /// <summary>
        /// This is a shared instance: prepareSummary replaces its tax processor only when a tax
        /// table is found, and otherwise it keeps whatever tax processor it already held.
        /// </summary>
        [Dependency]
        public ReportSummaryProcessor SummaryProcessor
        {
            get;
            set;
        }

        [Dependency]
        public IServiceBase<Currency> Currencies
        {
            get;
            set;
        }

        [Dependency]
        public IServiceBase<TaxTable> TaxTables
        {
            get;
            set;
        }

        [Dependency]
        public IConfigurationManager ConfigurationManager
        {
            get;
            set;
        }

        [Dependency]
        public IServiceBase<Product> Products
        {
            get;
            set;
        }

        [Dependency]
        public IServiceBase<ProductProcessDTO> ProductProcessDTOs
        {
            get;
            set;
        }

        protected override void SubmitCore(IGrasslandDataContext entities, Invoice model)
        {
            // Lines with Id 0 are marked as added and all others as modified, so every line is
            // written on each submit, whether or not it changed.
            model.InvoiceLines.ToList().ForEach(x => 
            {
                x.InvoiceId = model.Id;
                if (x.Id == 0)
                    x.EntityHandler.MarkAsAdded();
                else
                    x.EntityHandler.MarkAsModified();
            });

            // The current orders and the removed orders are both captured before the collection is
            // cleared below.
            List<SalesOrder> orders = model.SalesOrders.ToList();

            List<SalesOrder> removedOrders = new List<SalesOrder>();
            if (model.EntityHandler.ObjectsRemovedFromCollections.ContainsKey("SalesOrders"))
            {
                removedOrders = model.EntityHandler.ObjectsRemovedFromCollections["SalesOrders"].ToList().OfType<SalesOrder>().ToList();
                // The removal entry is taken out so that ApplyChanges does not act on the removed
                // orders itself; they are unlinked by hand after it runs.
                model.EntityHandler.ObjectsRemovedFromCollections.Remove("SalesOrders");
            }
            // With an empty collection, ApplyChanges handles the invoice without its orders. The
            // orders are then attached as existing entities, and only their links to the invoice
            // are added or removed.
            model.SalesOrders = new TrackableCollection<SalesOrder>();
            entities.ApplyChanges(model);

            // The cast means this only works when the context is a CRMContext.
            orders.ForEach(x => { (entities as CRMContext).SalesOrders.Attach(x); model.SalesOrders.Add(x); });
            removedOrders.ForEach(x => { (entities as CRMContext).SalesOrders.Attach(x); model.SalesOrders.Remove(x); });
            // An invoice with no lines gets no summary, and its dynamic data is not serialized
            // here.
            if (model.InvoiceLines.Any())
            {
                prepareSummary(model);

                //Serialize dynamic for all lines
                model.InvoiceLines.ToList().ForEach(x => x.Dynamic.Serialize());

                //Serialize dynamic
                model.Dynamic.Serialize();
            }

            base.SubmitCore(entities, model);
        }

        private void prepareSummary(Invoice model)
        {
            // An existing summary is kept, so totals are only computed for an invoice that arrives
            // without one.
            if (model.Summary == null)
            {
                //Get and setup tax
                if (model.TaxTableUsedId.HasValue)
                {
                    TaxTable tax = TaxTables.GetItem(model.TaxTableUsedId.Value.ToString());
                    if (tax != null)
                    {
                        SummaryProcessor.TaxChargeProcessor = new GrasslandTaxChargeProcessor();
                        SummaryProcessor.TaxChargeProcessor.SetSettings(tax.Settings);
                    }
                }

                List<TaxChargeItem> Lines = SummaryProcessor.GetSummary(model.Currency.ForeignCurrencyId, model.InvoiceLines.ToList());
                model.Summary = Lines;
                // The total comes from the last summary item flagged FinalAmount. Last throws if
                // no item carries that flag.
                model.Currency.Total = Lines.Last(x => x.FinalAmount == true).Total.GetValueOrDefault();

                // A ForeignCurrencyId of 0 means there is no foreign currency, so no conversion is
                // run.
                if (model.Currency.ForeignCurrencyId != 0)
                {
                    var fc = Currencies.GetItem(model.Currency.ForeignCurrencyId.ToString());
                    CurrencyProcessor.ProcessCurrency(model.Currency.Total, model.Currency, fc);
                }
            }
        }

        public override Invoice Submit(Invoice model)
        {
            // The stored copy must be read before base.Submit overwrites it, because voidInvoice
            // needs the lines as they were.
            bool isNew = model.Id == 0;
            // The invoice as stored before this submit: its lines are the ones delivered so far,
            // and its status tells whether it is voided already.
            var stored = isNew ? null : GetItemById(model.Id, "InvoiceLines");

            // A new invoice the stock check refuses is not stored.
            if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Invoicing.ProcessInventory) && isNew)
            {
                // The check uses the unsaved model's lines and runs before anything is written.
                deliverInvoice(model, check: true);
            }

            var invoice = base.Submit(model);

            //Process Inventory
            if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Invoicing.ProcessInventory) && isNew)
            {
                // Stock is delivered from the saved invoice returned by base.Submit, not from the
                // model passed in.
                deliverInvoice(invoice);
            }
            // An edited open invoice is delivered again only when voidInvoice puts its earlier lines back.
            else if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Invoicing.ProcessInventory) && !isNew && model.Status == InvoiceStatus.Open && ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Invoicing.ReturnStock))
            {
                // Example: an open invoice is edited from 5 units to 3. voidInvoice returns the 5
                // stored units, then deliverInvoice deducts 3, so the net change is 2 units back
                // in stock.
                voidInvoice(stored);
                deliverInvoice(invoice);
            }

            // A voided invoice returns its stock whether or not it is new, on the save that voids
            // it only; voidInvoice checks the inventory settings on its own.
            if (model.Status == InvoiceStatus.Canceled && (isNew || stored.Status != InvoiceStatus.Canceled))
            {
                // A new invoice saved as canceled has no stored copy, so the saved invoice is
                // used. With ProcessInventory on, it was just delivered above and is returned
                // straight away.
                voidInvoice(stored ?? invoice);
            }

            //System Integration
            if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.SystemIntegration.Enable))
            {
                if(isNew && model.Dynamic.ContainsProperty("LinkedDocumentId"))
                {
                    // The integration service is resolved from the container at call time instead
                    // of being injected as a property.
                    var doc = Container.Resolve<IServiceBase<SystemIntegrationDocument>>();
                    doc.Submit(new SystemIntegrationDocument() 
                    { 
                        Id = GrasslandDynamicHelper.GetProperty<int>(model.Dynamic, "LinkedDocumentId"),
                        SystemDocumentName = model.Document.DocumentId,
                        Price = model.Currency.Total,
                        PaidBy = model.Audit.UpdatedBy
                    });
                }
            }
            

            return invoice;
        }

        /// <summary>
        /// Stock only goes back when inventory, invoice stock processing and stock return are all
        /// enabled. The lines put back are those of the invoice given: for an invoice stored
        /// before, its lines as they were before this submit.
        /// </summary>
        private void voidInvoice(Invoice inv)
        {
            if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Inventory.Enable))
            {
                if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Invoicing.ProcessInventory))
                {
                    if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Invoicing.ReturnStock))
                    {
                        // A perpetual inventory gets one return per line with quantities and
                        // serials. Any other inventory type gets one void request that carries
                        // only the invoice link.
                        if (ConfigurationManager.Set<EnterpriseConfiguration>().Get<InventoryConfigurationType>(x => x.Inventory.Type) == InventoryConfigurationType.Perpetual)
                        {
                            // Only lines with a product, a quantity and a product of physical type
                            // are returned. Each line makes its own product lookup.
                            var lines = inv.InvoiceLines.Where(x => x.ProductId.HasValue && x.Quantity.HasValue && Products.GetItemById(x.ProductId.Value).Type.HasFlag(ProductType.Physical))
                                         .Select(x => new { ProductId = x.ProductId.Value, Quantity = x.Quantity.Value, Unit = x.Unit, UnitPrice = x.UnitValue, Serials = x.Dynamic.GetProperty<List<string>>("Serials") }).ToList();

                            lines.ForEach(x =>
                            {
                                Product p = Products.GetItem(x.ProductId.ToString());
                                ProductProcessDTOs.Submit(new ProductProcessDTO()
                                {
                                    Type = ProductProcessType.SalesReturn,
                                    ProductId = x.ProductId,
                                    StockUnit = new StockUnit() { Quantity = x.Quantity, Unit = x.Unit, StoreId = inv.StoreId, Serials = x.Serials, UnitValue = x.UnitPrice },
                                    DocLink = EntityLinkCreator.GenerateLink(inv)
                                });
                            });
                        }
                        else
                        {
                            ProductProcessDTOs.Submit(new ProductProcessDTO()
                            {
                                Type = ProductProcessType.VoidReturn,
                                DocLink = EntityLinkCreator.GenerateLink(inv)
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deducts stock from the invoice's store line by line. Each request carries the invoice
        /// link so a later void can be matched to it. With check, nothing is deducted: the lines
        /// are only checked against the stock, all together.
        /// </summary>
        private void deliverInvoice(Invoice invoice, bool check = false)
        {
            // Only Inventory.Enable is checked here. The ProcessInventory flag is checked by
            // Submit before it calls this method.
            if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Inventory.Enable))
            {
                var lines = invoice.InvoiceLines.Where(x => x.ProductId.HasValue && x.Quantity.HasValue && Products.GetItemById(x.ProductId.Value).Type.HasFlag(ProductType.Physical))
                                .Select(x => new { ProductId = x.ProductId.Value, Quantity = x.Quantity.Value, Unit = x.Unit, UnitPrice = x.UnitValue, Serials = x.Dynamic.GetProperty<List<string>>("Serials") }).ToList();

                if (check)
                {
                    // All the lines go to CheckStock in one call, marked as a sale.
                    Container.Resolve<IProductStockService>().CheckStock(lines.Select(x => new StockUnit { ProductId = x.ProductId, Quantity = x.Quantity, StoreId = invoice.StoreId, Serials = x.Serials }).ToList(), sale: true);
                    return;
                }

                // Each physical line becomes its own Sales request, carrying the product, unit,
                // store, serials and unit value.
                lines.ForEach(x =>
                {
                    Product p = Products.GetItem(x.ProductId.ToString());
                    ProductProcessDTOs.Submit(new ProductProcessDTO()
                    {
                        Type = ProductProcessType.Sales,
                        Product = p,
                        StockUnit = new StockUnit() { Quantity = x.Quantity, Unit = x.Unit, StoreId = invoice.StoreId, Serials = x.Serials, UnitValue = x.UnitPrice },
                        DocLink = EntityLinkCreator.GenerateLink(invoice)
                    });
                });
            }
        }

        public IEnumerable<Invoice> GetAllRecurringInvoices()
        {
            // Each call opens its own data context through ContainerName and disposes it on
            // return.
            using (var entities = Container.Resolve<IGrasslandDataContext>(ContainerName))
            {
                var invs = processCollection(entities).Include("InvoiceLines");
                // ToList runs the query before the context is disposed, so the returned invoices
                // and their included lines are already loaded.
                return invs.Where(x => x.Status == InvoiceStatus.Recurring).ToList();
            }
        }

        public void UpdateRecurring(int recurringId, int generatedInvoiceId)
        {
            // The recurring invoice must exist and carry a Recurring property in its dynamic data,
            // because rp is used without a null check.
            var rec = GetItem(recurringId.ToString());
            rec.EntityHandler.MarkAsModified();
            RecurringDocumentParameter rp = rec.Dynamic.GetProperty<RecurringDocumentParameter>("Recurring");
            // The generated id is added to the list even if it is already there.
            rp.GeneratedDocuments.Add(generatedInvoiceId);

            // The dynamic data is serialized again so the updated GeneratedDocuments list is part
            // of what gets saved.
            rec.Dynamic.Serialize();
            using (var entities = Container.Resolve<IGrasslandDataContext>(ContainerName))
            {
                // The change is saved directly in a fresh context, bypassing Submit, so no stock,
                // summary or integration steps run.
                entities.ApplyChanges(rec);
                entities.Save();
            }
        }
    }
}
