/*
 * Exercises view models and a module of the applications layer against the shared test database,
 * without any UI. Container() registers the two data contexts, a license manager that never
 * rechecks, a fixed "tester" user and the generic ServiceBase<>. Nested subclasses expose the
 * protected save steps (saving, preSave) so the tests call them directly. Each test seeds its own
 * rows through the services and reads results back through the same services. The tests cover
 * document numbering setup, purchase order search, stock adjustments, stock-in edits, a stock
 * change whose product did not load, and goods received note line figures.
 */
using System;
using System.Linq;
using GarbeZo.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Services;
using Xunit;

namespace GarbeZo.Applications.Tests
{
    [Collection("Database")]
    public class ApplicationsTests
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
        /// Fixed current user, so anything recorded under the user reads "tester".
        /// </summary>
        class Guard : IGrasslandAuthenticationManager
        {
            public string CurrentUser => "tester";
        }

        /// <summary>Reaches the adjustment's save step, which the accept button runs on a worker.</summary>
        class Adjustment : StockAdjustmentEditVM
        {
            /// <summary>
            /// Calls the protected saving step directly, skipping the worker the accept button
            /// uses.
            /// </summary>
            public Stock Save(Stock stock) => saving(stock);
        }

        /// <summary>Opens an entry without its product, as when the product did not load, and runs the save steps.</summary>
        class Change : StockChangeVM
        {
            /// <summary>
            /// The base gets its own event aggregator, and includes is emptied in the constructor,
            /// before OnNavigatedTo loads the entry.
            /// </summary>
            public Change() : base(new Microsoft.Practices.Prism.Events.EventAggregator()) { includes = new string[0]; }
            /// <summary>
            /// preSave runs before saving, the order the form itself uses; its isNew result is not
            /// needed here.
            /// </summary>
            public Stock Save() { bool isNew; preSave(out isNew); return saving(Model); }
        }

        /// <summary>Reaches the stock-in form's save step.</summary>
        class StockIn : StockAddVM
        {
            public StockIn() : base(new Microsoft.Practices.Prism.Events.EventAggregator()) { }
            public Stock Save(Stock stock) => saving(stock);
        }

        /// <summary>
        /// GrasslandDataContext is registered only under the "Data" name, so EnterpriseContext is
        /// the default context. The database behind it is shared by the whole collection, so tests
        /// tell their rows apart by id or by unique values.
        /// </summary>
        static IUnityContainer Container()
        {
            var container = new UnityContainer();
            container.RegisterType<IGrasslandDataContext, GrasslandDataContext>("Data");
            container.RegisterType<IGrasslandDataContext, EnterpriseContext>();
            container.RegisterInstance<ILicenseManager>(new NoRecheck());
            container.RegisterInstance<IGrasslandAuthenticationManager>(new Guard());
            container.RegisterType(typeof(IServiceBase<>), typeof(ServiceBase<>));
            return container;
        }

        [Fact]
        public void ERPDataPreparation_NumbersEachFormattedDocumentTypeOnce()
        {
            var c = Container();
            var module = new ERPDataPreparationModule { Container = c };

            // Called twice so the Single checks below prove a second run adds no duplicate
            // controls.
            module.Initialize();
            module.Initialize();

            var controls = c.Resolve<IServiceBase<DocumentControl>>().GetCollection().ToList();
            var order = controls.Single(x => x.DocumentTypeName == "PurchaseOrder");
            // With this format, document serial 1 reads "PO 00001".
            Assert.Equal("PO {0:D5}", order.DocumentIdFormat);
            Assert.Equal("Purchase Order", order.Name);
            Assert.Single(controls, x => x.DocumentTypeName == "GoodsReceivedNote");
            // Types without a document format get no numbering.
            Assert.DoesNotContain(controls, x => x.DocumentTypeName == "StockTransfer");
        }

        [Fact]
        public void PurchaseOrderList_FindsAnOrderByItsSupplierInvoice()
        {
            var c = Container();
            var orders = c.Resolve<IServiceBase<PurchaseOrder>>();
            // A GUID in the invoice number makes it unique, so the search must match exactly this
            // order whatever other tests have stored.
            var order = orders.Submit(new PurchaseOrder { VendorName = "Supplier", Status = PurchaseOrderStatus.Closed, SupplierInvoice = "SI-" + Guid.NewGuid().ToString("N") });
            // Same supplier and status but a different invoice: the search must leave it out.
            orders.Submit(new PurchaseOrder { VendorName = "Supplier", Status = PurchaseOrderStatus.Closed, SupplierInvoice = "SI-other" });
            // The list (closed and canceled orders) searches through its data service alone (IAsyncCollectionService<>, ServiceBase<> in the shell).
            var list = new PurchaseOrdersAsyncVM(new Microsoft.Practices.Prism.Events.EventAggregator()) { Controller = c.Resolve<ServiceBase<PurchaseOrder>>() };

            // SelectedQuery picks the field to search and QueryText the value; Refresh runs the
            // query through Controller.
            list.SelectedQuery = "Supplier Invoice";
            list.QueryText = order.SupplierInvoice;
            list.Refresh();

            Assert.Equal(new[] { order.Id }, list.Items.Select(x => x.Id));
        }

        /// <summary>
        /// Traced: the quantity goes from 10 to 7, logged as -3 at the old cost 10. The cost then
        /// goes from 10 to 12.5, logged as +2.5 at the current quantity 7.
        /// </summary>
        [Fact]
        public void StockAdjustment_StoresTheNewValueAndLogsTheChangeAsADelta()
        {
            var c = Container();
            var product = c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = "ADJ", Name = "ADJ", Type = ProductType.Physical });
            var stocks = c.Resolve<IServiceBase<Stock>>();
            var transactions = c.Resolve<IServiceBase<StockTransaction>>();
            var stock = stocks.Submit(new Stock { ProductId = product.Id, Quantity = 10, UnitCost = 10m, Unit = "PCS" });
            var vm = new Adjustment { Service = stocks, StockTransactions = transactions };

            vm.AdjustmentType = StockAdjustmentType.Quantity;
            vm.NewQuantity = 7;
            vm.Save(stock);
            vm.AdjustmentType = StockAdjustmentType.Cost;
            vm.NewUnitCost = 12.5m;
            // Reloaded so the cost adjustment starts from the stored quantity 7, not from the
            // first in-memory copy.
            vm.Save(stocks.GetItemById(stock.Id));

            var saved = stocks.GetItemById(stock.Id);
            Assert.Equal(7, saved.Quantity);
            Assert.Equal(12.5m, saved.UnitCost);
            // Ordered by Id so log[0] is the quantity entry and log[1] the cost entry.
            var log = transactions.GetCollection($"it.StockId = {stock.Id}").OrderBy(x => x.Id).ToList();
            Assert.Equal(StockTransactionType.QuantityAdjustment, log[0].TransactionType);
            Assert.Equal(-3, log[0].Quantity);
            Assert.Equal(10m, log[0].UnitCost);
            Assert.Equal(StockTransactionType.CostAdjustment, log[1].TransactionType);
            Assert.Equal(2.5m, log[1].UnitCost);
            Assert.Equal(7, log[1].Quantity);

            // A stock the database refuses (no such product) is not saved, and no change is logged.
            var orphan = new Stock { ProductId = product.Id + 1000, Quantity = 1, UnitCost = 1m };
            vm.AdjustmentType = StockAdjustmentType.Quantity;
            Assert.ThrowsAny<Exception>(() => vm.Save(orphan));
            // The refused save adds nothing, so the count stays at the two entries logged above.
            Assert.Equal(2, transactions.GetCollection().Count());
        }

        [Fact]
        public void StockIn_EditingAnEntryLogsTheQuantityChangeFromTheStoredQuantity()
        {
            var c = Container();
            // Adds EnterpriseContext under the "GarbeZoData" name too, as the services tests'
            // container also does.
            c.RegisterType<IGrasslandDataContext, EnterpriseContext>("GarbeZoData");
            var product = c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = "IN", Name = "IN", Type = ProductType.Physical });
            var stocks = c.Resolve<IServiceBase<Stock>>();
            var stock = stocks.Submit(new Stock { ProductId = product.Id, Quantity = 10, UnitCost = 2m, Unit = "PCS" });
            // The form holds quantity 12 at cost 2, against a stored quantity of 10.
            var vm = new StockIn { Service = stocks, StockTransactionService = c.Resolve<GarbeZo.Services.StockTransactionService>(), Quantity = 12, UnitCost = 2m };

            // The form's preSave has copied its fields onto the entry before the save.
            stock.Quantity = 12;
            vm.Save(stock);

            var log = Assert.Single(c.Resolve<IServiceBase<StockTransaction>>().GetCollection($"it.StockId = {stock.Id}"));
            Assert.Equal(StockTransactionType.QuantityAdjustment, log.TransactionType);
            Assert.Equal(12, log.Quantity);
            // The entry keeps the new quantity 12 and records the stored 10 as PreviousQuantity in
            // its dynamic properties.
            Assert.Equal(10, log.Dynamic.GetProperty<double>("PreviousQuantity"));
        }

        [Fact]
        public void StockChange_SavingAnEntryWhoseProductDidNotLoadKeepsItsStoredFigures()
        {
            var c = Container();
            var product = c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = "CHG", Name = "CHG", Type = ProductType.Physical });
            var stocks = c.Resolve<IServiceBase<Stock>>();
            var stock = stocks.Submit(new Stock { ProductId = product.Id, Quantity = 10, UnitCost = 2m, Unit = "PCS" });
            var vm = new Change { Service = stocks };

            // The entry is opened by its id in the navigation URI's query string, with no
            // navigation service.
            vm.OnNavigatedTo(new Microsoft.Practices.Prism.Regions.NavigationContext(null, new Uri("StockChangeV?id=" + stock.Id, UriKind.Relative)));
            vm.Save();

            var saved = stocks.GetItemById(stock.Id);
            // With no product loaded, the save must leave the stored 10, 2 and "PCS" as they were.
            Assert.Equal(10, saved.Quantity);
            Assert.Equal(2m, saved.UnitCost);
            Assert.Equal("PCS", saved.Unit);
        }

        [Fact]
        public void GoodsReceivedNoteLine_BalanceAndSerialRequirementFollowTheQuantity()
        {
            // Balance is purchased minus received minus this line: 10 - 4 - 3 = 3.
            var line = new GoodsReceivedNoteLine { PurchasedQuantity = 10, ReceivedQuantity = 4, Quantity = 3 };
            var vm = new GoodsReceivedNoteLineVM(line) { SerialTracking = true };
            Assert.Equal(3, vm.BalanceQuantity);

            // Two serials are entered, matching the quantity of 2 set next, so they count as
            // entered.
            line.Dynamic.SetProperty("Serials", new System.Collections.Generic.List<string> { "S1", "S2" });
            line.Quantity = 2;
            Assert.True(vm.SerialEntered);
            // The view model reads the line live: 10 - 4 - 2 = 4.
            Assert.Equal(4, vm.BalanceQuantity);

            line.Quantity = 3;
            // Raising the quantity to 3 with only two serials makes more serials required.
            Assert.True(vm.SerialRequired);
        }
    }
}
