/*
 * Tests the enterprise services against the shared database. Container() wires Unity the way a
 * server does: specific services for orders, notes, products and invoices, and a configuration
 * that keeps stock per stock row and records stock transactions. It also makes sure a
 * PurchaseOrder document control exists. Helpers create stores, products, orders and transfers
 * through the services, so numbering and totals come from the real save path, and OnHand sums a
 * product's stock rows. Each test makes its own products and filters by their ids, so rows left by
 * other tests do not count. The tests cover reports, receiving, unpacking, FIFO selling, stock
 * takes, transfers, invoices, work sheets and an HTTP report to an external system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using GarbeZo.Common;
using GarbeZo.Services;
using GarbeZo.Services.DTOServices;
using Grassland.Business;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Domain.DTO.Material;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using GarbeZo.Common.DocumentGeneration;
using ObsaLin.Common;
using ObsaLin.Services.Tests;
using Xunit;

namespace GarbeZo.Services.Tests
{
    [Collection("Database")]
    public class ServiceTests
    {
        /// <summary>
        /// License stub: never rechecking, Validate does nothing, and both queries return null.
        /// </summary>
        class NoRecheck : ILicenseManager
        {
            public bool Rechecking => false;
            public void Validate() { }
            public LicenseValidationResult CheckLicense(bool reload = false) => null;
            public string GetFeatures(string key) => null;
        }

        /// <summary>
        /// Fixed current user "tester"; the stock report shows this name.
        /// </summary>
        class Guard : IGrasslandAuthenticationManager
        {
            public string CurrentUser => "tester";
        }

        /// <summary>
        /// In-memory machine settings for the configuration manager; Save and Reset do nothing, so
        /// nothing is written to disk.
        /// </summary>
        class Machine : ILocalSettingsManager
        {
            public double WinLeft { get; set; } public double WinTop { get; set; } public double WinHeight { get; set; }
            public double WinWidth { get; set; } public int WinState { get; set; } public bool KeepLogIn { get; set; }
            public string User { get; set; } public string Password { get; set; } public string ServerAddress { get; set; }
            public string Title { get; set; } public bool IsClient { get; set; } public bool IsServer { get; set; }
            public bool IsHideWhenMinimized { get; set; } public bool IsStandalone { get; set; } public bool IsSingleUser { get; set; }
            public bool NoAuthentication { get; set; } public bool ShowOnlineResource { get; set; } public string DataDirectoryPath { get; set; }
            public string Email { get; set; } public string CompanyName { get; set; } public string ProductCode { get; set; }
            public DateTime StartDate { get; set; } public string CurrentDataFolder { get; set; }
            public void Save() { }
            public void Reset() { }
        }

        /// <summary>
        /// The services as a server registers them: enterprise data under the default and the
        /// "GarbeZoData" names, stock kept per stock row with its transactions recorded.
        /// </summary>
        static IUnityContainer Container(Action<IConfigurationManager> configure = null)
        {
            var container = new UnityContainer();
            container.RegisterType<IGrasslandDataContext, GrasslandDataContext>("Data");
            container.RegisterType<IGrasslandDataContext, EnterpriseContext>();
            // The same EnterpriseContext also under "GarbeZoData", the name some services resolve
            // their context by.
            container.RegisterType<IGrasslandDataContext, EnterpriseContext>("GarbeZoData");
            container.RegisterInstance<ILicenseManager>(new NoRecheck());
            container.RegisterInstance<IGrasslandAuthenticationManager>(new Guard());
            // Open-generic fallback for any entity; the closed registrations below take precedence
            // for their own types.
            container.RegisterType(typeof(IServiceBase<>), typeof(ServiceBase<>));
            container.RegisterType<IServiceBase<PurchaseOrder>, PurchaseOrderService>();
            container.RegisterType<IServiceBase<GoodsReceivedNote>, GoodsReceivedNoteService>();
            container.RegisterType<IServiceBase<Product>, ProductService>();
            container.RegisterType<IServiceBase<ProductProcessDTO>, ProductProcessDTOService>();
            container.RegisterType<IServiceBase<PurchaseInvoice>, PurchaseInvoiceService>();
            // Stock-take calls through IProductStockService reach ProductService as well.
            container.RegisterType<IProductStockService, ProductService>();

            // The configuration manager persists its settings through the ConfigurationSetting
            // data service.
            var settings = new GrasslandConfigurationManager(container.Resolve<ServiceBase<ConfigurationSetting>>(), new ExceptionManager(), new Machine(), new NoRecheck());
            settings.Set<ERPConfiguration>().Configure(x => x.Inventory.QuantityStoring, StockQuantityStoring.Stock);
            settings.Set<ERPConfiguration>().Configure(x => x.Inventory.RecordStockTransaction, true);
            // Runs after the defaults, so a test can override them, e.g. switching quantity
            // storing to Product.
            configure?.Invoke(settings);
            container.RegisterInstance<IConfigurationManager>(settings);

            var documents = container.Resolve<GrasslandDocumentService>();
            // Checked first so that building a container in every test adds only one PurchaseOrder
            // control to the shared database.
            if (!documents.CheckDocumentControlExists("PurchaseOrder"))
                documents.AddDocumentControl("PurchaseOrder", "Purchase Order", "PO {0:D5}", "-{0:D2}");
            return container;
        }

        /// <summary>
        /// Every call adds a new store; all are named "Main" but have distinct ids.
        /// </summary>
        static Store NewStore(IUnityContainer c) => c.Resolve<IServiceBase<Store>>().Submit(new Store { Name = "Main" });

        static Product NewProduct(IUnityContainer c, string code) =>
            c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = code, Name = code, Type = ProductType.Physical });

        /// <summary>
        /// One line per order; requisitionLineId ties the order to a requisition line, which the
        /// integration test relies on.
        /// </summary>
        static PurchaseOrder NewOrder(IUnityContainer c, Store store, Product product, double quantity, decimal unitValue, int? requisitionLineId = null)
        {
            var order = new PurchaseOrder { VendorName = "Acme", StoreId = store.Id };
            order.PurchaseOrderLines.Add(new PurchaseOrderLine { ProductId = product.Id, Item = product.ItemCode, Quantity = quantity, UnitValue = unitValue, Unit = "PCS", PurchaseRequisitionLine_Id = requisitionLineId });
            return c.Resolve<IServiceBase<PurchaseOrder>>().Submit(order);
        }

        /// <summary>
        /// Sums Quantity over every stock row of the product, in any store.
        /// </summary>
        static double OnHand(IUnityContainer c, Product product) =>
            c.Resolve<StockService>().GetCollection($"it.ProductId = {product.Id}").Sum(x => x.Quantity);

        [Fact]
        public void StockReport_ShowsEachStockRowWithItsProductStoreAndQuantity()
        {
            var c = Container();
            // Registers the Clerk security guard that the report generation resolves.
            c.RegisterInstance<IGrasslandSecurityGuard>(new Clerk());
            c.RegisterType<IServiceBase<StockDetailViewItem>, StockDetailViewItemService>();
            // The company profile is added only if none exists, since other tests may already have
            // made one.
            if (!c.Resolve<IServiceBase<CompanyProfile>>().GetCollection().Any())
                c.Resolve<IServiceBase<CompanyProfile>>().Submit(new CompanyProfile { Name = "GarbeZo Supplies" });
            var store = c.Resolve<IServiceBase<Store>>().Submit(new Store { Name = "Report Store" });
            var order = NewOrder(c, store, NewProduct(c, "RPT-ITEM"), 12, 2.5m);
            // Receiving the order into stock gives the report a row of 12 for the new product.
            c.Resolve<StockProcessDTOService>().Submit(new StockProcessDTO { Type = StockProcessType.Purchase, StockDocumentId = order.Id });
            // What the stock menu (021 StockMenuVM) asks for: the document of StockDetailViewItem.
            var view = new DocumentViewData { DocumentName = "StockReport", DocumentType = "StockReport" };

            var page = Viewer.Show(c.Resolve<StockDocumentGenerator>().PrepareData(null, view));

            // The second to fourth rendered lines must be the title, the first company profile's
            // name and the current user.
            Assert.Equal(new[] { "Stock Report", c.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First().Name, "tester" }, page.Skip(1).Take(3));
            var row = Assert.Single(page, x => x.Contains("| RPT-ITEM |"));
            // The row shows quantity, store id and store name as pipe-separated cells.
            Assert.Contains("| 12 | " + store.Id + " | Report Store |", row);
        }

        [Fact]
        public void StockDetails_ASerialFilterMatchesItsOwnText()
        {
            var c = Container();
            c.RegisterType<IServiceBase<StockDetailViewItem>, StockDetailViewItemService>();
            var product = NewProduct(c, "SDV-ITEM");
            // Two serials, so the filter below must tell them apart.
            c.Resolve<StockService>().Buy(product, new StockUnit { Quantity = 2, UnitValue = 1m, StoreId = NewStore(c).Id, Serials = new List<string> { "SDV-A1", "SDV-B2" } }, new EntityLink());

            // As the list top bar adds a Serial filter while searching by product name.
            var page = c.Resolve<IServiceBase<StockDetailViewItem>>().Query(new QueryModel { Type = "ProductName", SearchText = "SDV-ITEM",
                MultipleFilters = new List<QueryModelDetail> { new QueryModelDetail { ParameterName = "Serial", ParameterType = "String", QueryText = "SDV-B" } } });

            // The filter text "SDV-B" selects SDV-B2 and not SDV-A1.
            Assert.Equal("SDV-B2", Assert.Single(page.List).Serial);
        }

        [Fact]
        public void PurchaseOrder_IsNumberedTotalledAndReceivedIntoStock()
        {
            var c = Container();
            var store = NewStore(c);
            var product = NewProduct(c, "PO-ITEM");

            var first = NewOrder(c, store, product, 10, 2.5m);
            var second = NewOrder(c, store, product, 1, 1m);
            // "PO " plus five digits, from the "PO {0:D5}" format registered in Container.
            Assert.Matches(@"^PO \d{5}$", first.DocumentId);
            // Orders saved one after the other get consecutive serials.
            Assert.Equal(first.Document.Serial + 1, second.Document.Serial);
            // Ten at 2.5 each gives 25.
            Assert.Equal(25m, first.Currency.Total);

            // The Purchase process receives the whole order into stock at once.
            c.Resolve<StockProcessDTOService>().Submit(new StockProcessDTO { Type = StockProcessType.Purchase, StockDocumentId = first.Id });

            Assert.Equal(PurchaseOrderStatus.Received, c.Resolve<IServiceBase<PurchaseOrder>>().GetItemById(first.Id).Status);
            var stock = Assert.Single(c.Resolve<StockService>().GetCollection($"it.ProductId = {product.Id}"));
            Assert.Equal(10, stock.Quantity);
            Assert.Equal(2.5m, stock.UnitCost);
            Assert.Equal(store.Id, stock.StoreId);
            var bought = Assert.Single(c.Resolve<StockTransactionService>().GetCollection($"it.ProductId = {product.Id}"));
            Assert.Equal(StockTransactionType.Purchase, bought.TransactionType);
            // The purchase transaction links back to the order it came from.
            Assert.Equal(first.Id, bought.Link.LinkedId);
        }

        [Fact]
        public void GoodsReceivedNotes_AddStockAndCompleteTheOrderOnceAllIsReceived()
        {
            var c = Container();
            var store = NewStore(c);
            var product = NewProduct(c, "GRN-ITEM");
            var order = NewOrder(c, store, product, 10, 3m);
            var preparation = c.Resolve<GoodsReceivedNotePreparationDTOService>();
            var notes = c.Resolve<IServiceBase<GoodsReceivedNote>>();
            var process = c.Resolve<StockProcessDTOService>();

            // Prepares a note from the order, sets its store and quantity, saves it, then runs the
            // GoodsReceive process on it.
            void receive(double quantity)
            {
                var note = preparation.PrepareGoodsReceivedNote(order.Id);
                note.StoreId = store.Id;
                note.GoodsReceivedNoteLines.Single().Quantity = quantity;
                note = notes.Submit(note);
                process.Submit(new StockProcessDTO { Type = StockProcessType.GoodsReceive, StockDocumentId = note.Id });
            }

            receive(4);
            // 4 of 10 received leaves the order Receiving.
            Assert.Equal(PurchaseOrderStatus.Receiving, c.Resolve<IServiceBase<PurchaseOrder>>().GetItemById(order.Id).Status);
            Assert.Equal(4, OnHand(c, product));

            // The next note knows what came before: 4 of 10 received.
            Assert.Equal(4, preparation.PrepareGoodsReceivedNote(order.Id).GoodsReceivedNoteLines.Single().ReceivedQuantity);
            // 4 + 6 = 10 completes the order, so it becomes Received.
            receive(6);
            Assert.Equal(PurchaseOrderStatus.Received, c.Resolve<IServiceBase<PurchaseOrder>>().GetItemById(order.Id).Status);
            Assert.Equal(10, OnHand(c, product));
        }

        [Fact]
        public void Unpack_OpensOneContainerIntoItsBaseUnitsAtItsShareOfTheCost()
        {
            var c = Container();
            var store = NewStore(c);
            var piece = NewProduct(c, "PIECE");
            // One BOX-12 holds 12 PIECE units.
            var box = c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = "BOX-12", Name = "BOX-12", Type = ProductType.Physical, BaseProductId = piece.Id, BaseProductMultiple = 12 });
            var stocks = c.Resolve<StockService>();
            // Two boxes at 24 each.
            stocks.Buy(box, new StockUnit { Quantity = 2, UnitValue = 24m, StoreId = store.Id }, new EntityLink());

            // What the stock screen's Unpack (021 StockActionVM) sends.
            var held = stocks.GetCollection($"it.ProductId = {box.Id}").Single();
            // Unpack opens one box of the stock row; DocLink is null, as that screen sends it.
            c.Resolve<IServiceBase<ProductProcessDTO>>().Submit(new ProductProcessDTO { Type = ProductProcessType.Unpack, Stock = held, DocLink = null });

            // 2 boxes - 1 opened = 1 left.
            Assert.Equal(1, OnHand(c, box));
            var pieces = Assert.Single(stocks.GetCollection($"it.ProductId = {piece.Id}"));
            Assert.Equal(12, pieces.Quantity);
            // The box's cost 24 spread over 12 pieces gives 2 per piece.
            Assert.Equal(2m, pieces.UnitCost);
            Assert.Equal(store.Id, pieces.StoreId);
        }

        [Fact]
        public void Selling_TakesTheOldestStockFirstAndFailsBeyondWhatIsHeld()
        {
            var c = Container();
            var store = NewStore(c);
            var product = NewProduct(c, "FIFO-ITEM");
            var stocks = c.Resolve<StockService>();
            // The older row holds 5 at 1; the newer row holds 8 at 2.
            stocks.Buy(product, new StockUnit { Quantity = 5, UnitValue = 1m, StoreId = store.Id }, new EntityLink());
            stocks.Buy(product, new StockUnit { Quantity = 8, UnitValue = 2m, StoreId = store.Id }, new EntityLink());

            // Selling 7 takes all 5 from the older row and 2 from the newer one, leaving one row
            // of 6 at 2.
            stocks.Sell(product, new StockUnit { Quantity = 7, StoreId = store.Id }, new EntityLink());
            var left = Assert.Single(stocks.GetCollection($"it.ProductId = {product.Id}"));
            Assert.Equal(6, left.Quantity);
            Assert.Equal(2m, left.UnitCost);

            // Asking for 7 with only 6 held fails with "Out of Stock" and leaves the 6 in place.
            var error = Assert.Throws<ApplicationException>(() => stocks.Sell(product, new StockUnit { Quantity = 7, StoreId = store.Id }, new EntityLink()));
            Assert.Contains("Out of Stock", error.Message);
            Assert.Equal(6, OnHand(c, product));
            // Selling a serial the stock does not hold also fails.
            Assert.Throws<ApplicationException>(() => stocks.Sell(product, new StockUnit { Quantity = 1, StoreId = store.Id, Serials = new List<string> { "NO-SUCH" } }, new EntityLink()));
        }

        [Fact]
        public void StockUnit_GetItemReturnsTheStockOfTheProductInTheStoreAsked()
        {
            var c = Container();
            var main = NewStore(c);
            var other = NewStore(c);
            var product = NewProduct(c, "UNIT-ITEM");
            var stocks = c.Resolve<StockService>();
            stocks.Buy(product, new StockUnit { Quantity = 3, UnitValue = 1m, StoreId = other.Id }, new EntityLink());
            stocks.Buy(product, new StockUnit { Quantity = 5, UnitValue = 2m, StoreId = main.Id }, new EntityLink());

            // The store and product are passed as a query-string key; the other store's 3 units
            // must not be counted.
            var unit = c.Resolve<StockUnitService>().GetItem($"?storeId={main.Id}&productId={product.Id}");

            Assert.Equal(product.Id, unit.ProductId);
            Assert.Equal(main.Id, unit.StoreId);
            Assert.Equal(5, unit.Quantity);
        }

        static StockTransfer NewTransfer(IUnityContainer c, Store from, Store to, Product product, double quantity)
        {
            var transfer = new StockTransfer { SourceStoreId = from.Id, DestinationStoreId = to.Id };
            transfer.StockTransferLines.Add(new StockTransferLine { ProductId = product.Id, Item = product.ItemCode, Quantity = quantity, Unit = "PCS" });
            return c.Resolve<IServiceBase<StockTransfer>>().Submit(transfer);
        }

        [Fact]
        public void StockTakeConfirm_SetsTheCountedQuantityAndRecordsIt()
        {
            var c = Container();
            var bolts = NewProduct(c, "TAKE-BOLT");
            // 60 bolts bought into a new store.
            c.Resolve<StockService>().Buy(bolts, new StockUnit { Quantity = 60, UnitValue = 1m, StoreId = NewStore(c).Id }, new EntityLink());

            // As the stock take screen (017 StockTakeVM.Accept) confirms a count: no document link.
            c.Resolve<IProductStockService>().StockTake(bolts.Id, 60, new StockUnit { Quantity = 58 }, null, "counted");

            Assert.Equal(58, OnHand(c, bolts));
            // The shortfall is recorded as a StockTakeMissing transaction of -2.
            Assert.Contains(c.Resolve<IServiceBase<StockTransaction>>().GetCollection($"it.ProductId = {bolts.Id}"), x => x.TransactionType == StockTransactionType.StockTakeMissing && x.Quantity == -2);
        }

        [Fact]
        public void StockTake_RemovesEveryMissingSerialListed()
        {
            var c = Container();
            var meters = NewProduct(c, "TAKE-METER");
            // Three serials are bought.
            c.Resolve<StockService>().Buy(meters, new StockUnit { Quantity = 3, UnitValue = 1m, StoreId = NewStore(c).Id, Serials = new List<string> { "TM-1", "TM-2", "TM-3" } }, new EntityLink());

            // Counted 1, and the two serials listed are the missing ones, so both must go.
            c.Resolve<IProductStockService>().StockTake(meters.Id, 3, new StockUnit { Quantity = 1, Serials = new List<string> { "TM-1", "TM-2" } }, null, "counted");

            // "Serials" is loaded with the stock so the remaining serial can be read.
            Assert.Equal("TM-3", Assert.Single(c.Resolve<StockService>().GetCollection($"it.ProductId = {meters.Id}", "Serials")).Serials.Single().Serial);
        }

        [Fact]
        public void PurchaseInvoice_IsSavedWithItsLinesAndTotal()
        {
            var invoices = Container().Resolve<IServiceBase<PurchaseInvoice>>();
            var invoice = new PurchaseInvoice { VendorName = "Acme" };
            // Four at 2.5 each.
            invoice.PurchaseInvoiceLines.Add(new PurchaseInvoiceLine { Item = "Bolt", Quantity = 4, UnitValue = 2.5m });

            invoice = invoices.Submit(invoice);

            // Lines are included so they are loaded with the invoice.
            var saved = invoices.GetItemById(invoice.Id, "PurchaseInvoiceLines");
            // 4 x 2.5 = 10.
            Assert.Equal(10m, saved.Currency.Total);
            Assert.Equal("Bolt", Assert.Single(saved.PurchaseInvoiceLines).Item);
        }

        [Fact]
        public void PurchaseInvoice_ALineRemovedFromASavedInvoiceIsDeleted()
        {
            var invoices = Container().Resolve<IServiceBase<PurchaseInvoice>>();
            var invoice = new PurchaseInvoice { VendorName = "Acme" };
            invoice.PurchaseInvoiceLines.Add(new PurchaseInvoiceLine { Item = "Bolt", Quantity = 4, UnitValue = 2.5m });
            invoice.PurchaseInvoiceLines.Add(new PurchaseInvoiceLine { Item = "Nut", Quantity = 2, UnitValue = 1m });
            // Reloaded with its lines, so the removal below is made on the stored lines.
            invoice = invoices.GetItemById(invoices.Submit(invoice).Id, "PurchaseInvoiceLines");

            invoice.PurchaseInvoiceLines.Remove(invoice.PurchaseInvoiceLines.Single(x => x.Item == "Nut"));
            // Resubmitting without the Nut line must delete it from the database.
            invoices.Submit(invoice);

            Assert.Equal("Bolt", Assert.Single(invoices.GetItemById(invoice.Id, "PurchaseInvoiceLines").PurchaseInvoiceLines).Item);
        }

        [Fact]
        public void TransferBetweenStores_KeepsTheProductTotalWhenQuantitiesAreKeptOnTheProduct()
        {
            // Quantities are kept on the product here, not per stock row.
            var c = Container(settings => settings.Set<ERPConfiguration>().Configure(x => x.Inventory.QuantityStoring, StockQuantityStoring.Product));
            var from = NewStore(c);
            var to = NewStore(c);
            var product = NewProduct(c, "MOVE-ITEM");
            // The product's own quantity of 10 is stored directly.
            product.Quantity = 10;
            c.Resolve<IServiceBase<Product>>().Submit(product);

            // As the generic service carries it, and as the transfer screen asks for it.
            var process = c.Resolve<StockProcessDTOService>();
            var first = NewTransfer(c, from, to, product, 4);
            // The first transfer of 4 goes out and back in through the process DTO service.
            process.Submit(new StockProcessDTO { Type = StockProcessType.TransferOut, StockDocumentId = first.Id });
            process.Submit(new StockProcessDTO { Type = StockProcessType.TransferIn, StockDocumentId = first.Id });
            var transfers = c.Resolve<StockTransferService>();
            var second = NewTransfer(c, from, to, product, 3);
            // The second transfer of 3 calls StockTransferService directly, covering the other
            // path.
            transfers.StockTransferOut(second.Id);
            transfers.StockTransferIn(second.Id);

            // Each out is matched by an in, so the product total stays 10.
            Assert.Equal(10, c.Resolve<IServiceBase<Product>>().GetItemById(product.Id).Quantity);
        }

        [Fact]
        public void StockReceive_ProcessedTwice_BooksItsLinesOnce()
        {
            var c = Container();
            var store = NewStore(c);
            var product = NewProduct(c, "RECEIVED-ONCE");
            var receives = c.Resolve<StockReceiveService>();
            var receive = receives.Submit(new StockReceive { StoreId = store.Id, StockReceiveLines = { new StockReceiveLine { ProductId = product.Id, Item = product.ItemCode, Quantity = 3 } } });

            // Processing the same receive twice must add its 3 units only once.
            receives.StockReceiveProcessed(receive.Id);
            receives.StockReceiveProcessed(receive.Id);

            Assert.Equal(3, OnHand(c, product));
        }

        [Fact]
        public void StockReceive_WithAnEmptySerialList_BooksItsQuantity()
        {
            var c = Container();
            var product = NewProduct(c, "RECEIVED-NO-SERIAL");

            // An empty serial list is taken as no serials, so the quantity is still booked.
            c.Resolve<StockService>().StockReceive(product, new StockUnit { Quantity = 3, UnitValue = 1m, StoreId = NewStore(c).Id, Serials = new List<string>() }, new EntityLink());

            Assert.Equal(3, OnHand(c, product));
        }

        [Fact]
        public void SalesReturn_WithAnEmptySerialList_PutsItsQuantityBack()
        {
            var c = Container();
            var product = NewProduct(c, "RETURNED-NO-SERIAL");

            // Same for a sales return: an empty serial list still puts the 2 units back.
            c.Resolve<StockService>().SalesReturn(product, new StockUnit { Quantity = 2, StoreId = NewStore(c).Id, Serials = new List<string>() }, new EntityLink());

            Assert.Equal(2, OnHand(c, product));
        }

        [Fact]
        public void WorkSheetApproval_ProducesItsQuantityIntoStock()
        {
            var c = Container();
            var product = NewProduct(c, "SHEET-CHAIR");
            var bill = c.Resolve<IServiceBase<BillOfMaterial>>().Submit(new BillOfMaterial { ProductId = product.Id, ReferenceID = "BOM" });
            // The work order asks for 10, while the sheet reports 7.
            var order = c.Resolve<IServiceBase<WorkOrder>>().Submit(new WorkOrder { BillOfMaterialId = bill.Id, Quantity = 10 });
            var sheet = c.Resolve<IServiceBase<WorkSheet>>().Submit(new WorkSheet { WorkOrderId = order.Id, Quantity = 7, StoreId = NewStore(c).Id });

            // Approving the sheet produces its own quantity of 7, not the order's 10.
            c.Resolve<MaterialProcessDTOService>().Submit(new MaterialProcessDTO { Type = MaterialProcessType.WorkSheet, WorkSheetId = sheet.Id });

            Assert.Equal(7, OnHand(c, product));
        }

        [Fact]
        public void RefusedIssueOrTransfer_LeavesTheStockAsItWas()
        {
            var c = Container();
            var store = NewStore(c);
            var product = NewProduct(c, "SHORT-ITEM");
            c.Resolve<StockService>().Buy(product, new StockUnit { Quantity = 5, UnitValue = 1m, StoreId = store.Id }, new EntityLink());

            // 7 requested against 5 on hand.
            var transfer = NewTransfer(c, store, NewStore(c), product, 7);
            Assert.Throws<ApplicationException>(() => c.Resolve<StockProcessDTOService>().Submit(new StockProcessDTO { Type = StockProcessType.TransferOut, StockDocumentId = transfer.Id }));
            // Issuing 6 of the 5 held is refused too.
            Assert.Throws<ApplicationException>(() => c.Resolve<IServiceBase<ProductProcessDTO>>().Submit(new ProductProcessDTO
            {
                Type = ProductProcessType.MaterialIssue,
                MaterialId = product.Id,
                StockUnit = new StockUnit { Quantity = 6, StoreId = store.Id },
                DocLink = new EntityLink()
            }));

            // Still a single row of 5 in the original store, so neither refused step moved or took
            // any part of the stock.
            var stock = Assert.Single(c.Resolve<StockService>().GetCollection($"it.ProductId = {product.Id}"));
            Assert.Equal(5, stock.Quantity);
            Assert.Equal(store.Id, stock.StoreId);
        }

        [Fact]
        public async Task PurchaseOrderOfAnIntegratedRequisition_IsReportedToTheServiceSystem()
        {
            var listener = new HttpListener();
            // A random port in 20000-40000 for the listener that stands in for the external
            // service system.
            var port = new Random().Next(20000, 40000);
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            try
            {
                var c = Container(settings =>
                {
                    // Turns on requisition integration and points it at the listener.
                    settings.Set<CRMConfiguration>().Configure(x => x.SystemIntegration.PurchaseRequisitionIntegration, true);
                    settings.Set<CRMConfiguration>().Configure(x => x.SystemIntegration.ExternalSystemUrl, $"http://127.0.0.1:{port}/");
                });
                var requisition = new PurchaseRequisition();
                requisition.Dynamic.SetProperty("IntegrationId", 7);
                // IntegrationId 7 is set and then serialized so it is stored with the requisition.
                requisition.Dynamic.Serialize();
                requisition.Lines.Add(new PurchaseRequisitionLine { Item = "Part", Quantity = 1 });
                requisition = c.Resolve<IServiceBase<PurchaseRequisition>>().Submit(requisition);

                // The service system answers each call with a JSON string.
                var path = Task.Run(() =>
                {
                    // Handles a single request, then returns its unescaped path for the assertion.
                    var context = listener.GetContext();
                    var body = System.Text.Encoding.UTF8.GetBytes("\"ok\"");
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                    return Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                });
                // An order whose line refers to the integrated requisition's line, which triggers
                // the call to the listener.
                var order = NewOrder(c, NewStore(c), NewProduct(c, "INT-ITEM"), 1, 1m, requisition.Lines.Single().Id);

                // The path carries the requisition's IntegrationId 7 and the new order's
                // DocumentId.
                Assert.Equal($"/ServiceSystemService/partOrder/7/2/{order.DocumentId}", await path);
            }
            finally
            {
                // Closed even if an assertion fails, so the port is released.
                listener.Close();
            }
        }
    }
}
