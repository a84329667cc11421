/*
 * Exercises the MRP services against the test database: each test resolves a service from a Unity
 * container, submits notes, sheets, bills or requests, triggers their processing, and checks what
 * was stored and which stock movements were posted. Movements never reach the database. The
 * container hands every service the Movements list in place of the ProductProcessDTO service, so a
 * test reads the posted movements straight from it. xUnit builds a new instance, and so a new
 * container and an empty list, for every test, which is why a test can assert a single movement.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Domain.EnterpriseData;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;
using Grassland.MRP.Common.DocumentGeneration;
using ObsaLin.Services.Tests;
using Xunit;

namespace Grassland.MRP.Services.Tests
{
    [Collection("Database")]
    public class MRPServiceTests
    {
        /// <summary>
        /// License manager whose checks do nothing: Validate returns at once, and CheckLicense and
        /// GetFeatures return null.
        /// </summary>
        class NoRecheck : ILicenseManager
        {
            public bool Rechecking => false;
            public void Validate() { }
            public LicenseValidationResult CheckLicense(bool reload = false) => null;
            public string GetFeatures(string key) => null;
        }

        /// <summary>
        /// Fixed current user; the finished-goods report test expects this name in the page header.
        /// </summary>
        class Guard : IGrasslandAuthenticationManager
        {
            public string CurrentUser => "tester";
        }

        /// <summary>
        /// The stock posting service (023 GarbeZo.Services) in the tests: it keeps the movements
        /// the MRP services hand it.
        /// </summary>
        class Movements : List<ProductProcessDTO>, IServiceBase<ProductProcessDTO>
        {
            /// <summary>
            /// Records each posted movement in order and returns it unchanged. The other members
            /// throw, so any service path that reads movements back fails the test instead of
            /// passing silently.
            /// </summary>
            public ProductProcessDTO Submit(ProductProcessDTO model) { Add(model); return model; }
            public ProductProcessDTO GetItemById(int? id, params string[] includes) => throw new NotSupportedException();
            public ProductProcessDTO GetItem(string id, params string[] includes) => throw new NotSupportedException();
            public IResultSet<ProductProcessDTO> Query(QueryModel query) => throw new NotSupportedException();
            public IEnumerable<ProductProcessDTO> GetCollection(string query = null, params string[] includes) => throw new NotSupportedException();
            public void Delete(ProductProcessDTO item) => throw new NotSupportedException();
        }

        /// <summary>
        /// Shared by the container registration below and by the assertions of each test.
        /// </summary>
        readonly Movements movements = new Movements();
        readonly IUnityContainer container = new UnityContainer();

        public MRPServiceTests()
        {
            // The unnamed registration is the default context; the one named Data is resolved only
            // by name.
            container.RegisterType<IGrasslandDataContext, EnterpriseContext>();
            container.RegisterType<IGrasslandDataContext, GrasslandDataContext>("Data");
            container.RegisterInstance<ILicenseManager>(new NoRecheck());
            container.RegisterInstance<IGrasslandAuthenticationManager>(new Guard());
            // Every IServiceBase<T> not registered otherwise becomes a ServiceBase<T>. The
            // instance registered next for ProductProcessDTO takes precedence for that one closed
            // type, which routes movements into the list.
            container.RegisterType(typeof(IServiceBase<>), typeof(ServiceBase<>));
            container.RegisterInstance<IServiceBase<ProductProcessDTO>>(movements);
            // As 021's ERPDataPreparationModule registers it, with the settings it reads.
            container.RegisterType<ObsaLin.Common.IProductStockService, GarbeZo.Services.ProductService>();
            // This must come after the open generic registration, because it resolves the
            // ConfigurationSetting service through it. The exception manager and local settings
            // are real; the license manager is the no-op double.
            container.RegisterInstance<IConfigurationManager>(new Grassland.Business.GrasslandConfigurationManager(container.Resolve<IServiceBase<ConfigurationSetting>>(),
                new Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.ExceptionManager(), new Grassland.Business.GrasslandLocalSettingsManager(), new NoRecheck()));
        }

        /// <summary>
        /// Submits through whichever service the container maps to T and returns the submitted
        /// item; callers use its Id afterwards.
        /// </summary>
        T Save<T>(T item) where T : GrasslandEntity, new() => container.Resolve<IServiceBase<T>>().Submit(item);

        /// <summary>
        /// A raw material with KG as its unit and the code doubling as its name.
        /// </summary>
        Product Material(string code) => Save(new Product { ItemCode = code, Name = code, TypicalUnit = "KG", Type = ProductType.Material });

        /// <summary>
        /// Creates a bill of material, with the given product or none, and a work order of 10 on
        /// that bill. The work-sheet test uses a bill without a product for a sheet that must post
        /// nothing.
        /// </summary>
        WorkOrder Order(Product product = null)
        {
            var bom = Save(new BillOfMaterial { ProductId = product?.Id, ReferenceID = "BOM" });
            return Save(new WorkOrder { BillOfMaterialId = bom.Id, Quantity = 10 });
        }

        [Fact]
        public void MaterialIssueNote_ProcessingPostsOneIssuePerMaterialLineAndSavesTheNoteProcessed()
        {
            var documents = container.Resolve<GrasslandDocumentService>();
            // The document control is added only once, since the database outlives a single test.
            // The format MIN {0:D5} pads to five digits, so note 12 would read MIN 00012, which
            // the StartsWith check below relies on.
            if (!documents.CheckDocumentControlExists("MaterialIssueNote"))
                documents.AddDocumentControl("MaterialIssueNote", "Material Issue Note", "MIN {0:D5}", "-{0:D2}");
            var steel = Material("STEEL");
            var paint = Save(new Product { ItemCode = "PAINT", Name = "Paint", Type = ProductType.Physical });
            var store = Save(new Store { Name = "Main" });
            var notes = container.Resolve<MaterialIssueNoteService>();

            // Three lines: steel with 4 KG, paint (a Physical product, not a Material) with 2, and
            // steel with no quantity.
            var note = notes.Submit(new MaterialIssueNote
            {
                WorkOrderId = Order().Id,
                StoreId = store.Id,
                MaterialIssueNoteLines =
                {
                    new MaterialIssueNoteLine { No = 1, RawMaterialId = steel.Id, Quantity = 4, Unit = "KG" },
                    new MaterialIssueNoteLine { No = 2, RawMaterialId = paint.Id, Quantity = 2 },
                    new MaterialIssueNoteLine { No = 3, RawMaterialId = steel.Id }
                }
            });
            // Processing is a separate call from Submit; only processing posts movements and sets
            // the status.
            var processed = notes.MaterialIssueNoteProcessed(note.Id);

            var issue = Assert.Single(movements);
            Assert.Equal(ProductProcessType.MaterialIssue, issue.Type);
            Assert.Equal(steel.Id, issue.MaterialId);
            Assert.Equal(new object[] { 4.0, "KG", store.Id }, new object[] { issue.StockUnit.Quantity, issue.StockUnit.Unit, issue.StockUnit.StoreId });
            Assert.Equal(note.Id, issue.DocLink.LinkedId);
            Assert.StartsWith("MIN 0", issue.DocLink.ItemIdentifier);
            // All three lines stay on the stored note even though only one of them posted.
            var stored = notes.GetItemById(processed.Id, "MaterialIssueNoteLines");
            Assert.Equal(MaterialIssueNoteStatus.Processed, stored.Status);
            Assert.Equal(3, stored.MaterialIssueNoteLines.Count);
        }

        [Fact]
        public void FinishedGoodInventoryReport_ShowsEachProductWithItsStockQuantity()
        {
            // Registered only for this test: a security guard and the finished-good stock list
            // service, which the constructor does not register.
            container.RegisterInstance<IGrasslandSecurityGuard>(new Clerk());
            container.RegisterType<IServiceBase<FinishedGoodStockItem>, FinishedGoodStockItemService>();
            // A profile is saved only if none exists. The header check below compares against the
            // first stored profile, which may come from an earlier test.
            if (!container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().Any())
                Save(new CompanyProfile { Name = "Grassland Works" });
            var chair = Save(new Product { ItemCode = "FG-CHAIR", Name = "Chair", TypicalUnit = "PCS", Type = ProductType.Physical });
            // Two stock records, 3 and 4 PCS, which the report is expected to sum to 7.
            Save(new Stock { ProductId = chair.Id, Quantity = 3, UnitCost = 10m, Unit = "PCS" });
            Save(new Stock { ProductId = chair.Id, Quantity = 4, UnitCost = 10m, Unit = "PCS" });
            // What the material menu (026 MaterialMenuVM) asks for.
            var view = new DocumentViewData { DocumentName = "FinishedGoodsInventory", DocumentType = "FinishedGoodsInventory" };

            var page = Viewer.Show(container.Resolve<FinishedGoodInventoryReportGenerator>().PrepareData(null, view));

            // The three lines after the first are expected to be the title, the company name and
            // the user reported by the Guard double.
            Assert.Equal(new[] { "Finished Good Inventory", container.Resolve<IServiceBase<CompanyProfile>>().GetCollection().First().Name, "tester" }, page.Skip(1).Take(3));
            // Exactly one line must hold the chair's code. It must start with the chair's Id,
            // code, name and unit and contain the summed quantity.
            var row = Assert.Single(page, x => x.Contains("| FG-CHAIR |"));
            Assert.StartsWith(chair.Id + " | FG-CHAIR | Chair | PCS | ", row);
            Assert.Contains(" | 7 | ", row);
        }

        [Fact]
        public void ReturnAndIndirectIssueNotes_PostTheirMovementsForTheLineProducts()
        {
            var wire = Material("WIRE");
            var returns = container.Resolve<MaterialReturnNoteService>();
            var indirect = container.Resolve<IndirectMaterialIssueNoteService>();

            // The return note is tied to a work order; the indirect issue note is not. Neither
            // note gets a store.
            var returned = returns.Submit(new MaterialReturnNote { WorkOrderId = Order().Id, MaterialReturnNoteLines = { new MaterialReturnNoteLine { RawMaterialId = wire.Id, Quantity = 1.5 } } });
            var issued = indirect.Submit(new IndirectMaterialIssueNote { IndirectMaterialIssueNoteLines = { new IndirectMaterialIssueNoteLine { RawMaterialId = wire.Id, Quantity = 3 } } });
            // Each Processed call returns the note carrying its new status.
            Assert.Equal(MaterialReturnNoteStatus.Processed, returns.MaterialReturnNoteProcessed(returned.Id).Status);
            Assert.Equal(IndirectMaterialIssueNoteStatus.Processed, indirect.IndirectMaterialIssueNoteProcessed(issued.Id).Status);

            // Movements arrive in processing order, return first. A return names the material in
            // ProductId, while an indirect issue names it in RawMaterialId, hence the mixed fields
            // on the next line.
            Assert.Equal(new[] { ProductProcessType.MaterialReturn, ProductProcessType.IndirectMaterialIssue }, movements.Select(x => x.Type).ToArray());
            Assert.Equal(new[] { wire.Id, wire.Id }, new[] { movements[0].ProductId, movements[1].RawMaterialId });
            // Quantities pass through as given, 1.5 and 3.
            Assert.Equal(new double?[] { 1.5, 3 }, movements.Select(x => x.StockUnit.Quantity));
            // The status is also persisted, not only set on the returned object.
            Assert.Equal(MaterialReturnNoteStatus.Processed, returns.GetItemById(returned.Id).Status);
        }

        [Fact]
        public void WorkSheetApproval_PostsTheProducedQuantityOnlyWhenTheBillHasAProduct()
        {
            var chair = Save(new Product { ItemCode = "CHAIR", Name = "Chair", TypicalUnit = "PCS", Type = ProductType.Physical });
            var store = Save(new Store { Name = "Finished" });
            var sheets = container.Resolve<WorkSheetService>();

            // The first sheet's bill names the chair and the sheet has a store; the second sheet's
            // bill has no product and the sheet has no store.
            var sheet = sheets.Submit(new WorkSheet { WorkOrderId = Order(chair).Id, Quantity = 7, StoreId = store.Id });
            var bare = sheets.Submit(new WorkSheet { WorkOrderId = Order().Id, Quantity = 2 });
            // Approval is expected to post a Produce movement only for the chair sheet: 7 PCS into
            // the sheet's store, with the unit taken from the product. Both sheets end Closed
            // regardless.
            sheets.WorkSheetApproved(sheet.Id);
            sheets.WorkSheetApproved(bare.Id);

            var produced = Assert.Single(movements);
            Assert.Equal(ProductProcessType.Produce, produced.Type);
            Assert.Equal(chair.Id, produced.ProductId);
            Assert.Equal(new object[] { 7.0, "PCS", store.Id }, new object[] { produced.StockUnit.Quantity, produced.StockUnit.Unit, produced.StockUnit.StoreId });
            Assert.All(new[] { sheet, bare }, x => Assert.Equal(WorkSheetStatus.Closed, sheets.GetItemById(x.Id).Status));
        }

        [Fact]
        public void BillAndRequestSubmits_SaveNewAndChangedLines()
        {
            var bills = container.Resolve<BillOfMaterialService>();
            // Round trip: save one line, reload with its lines, change it from 4 to 3, add a
            // second line, then resubmit. One Submit must both update the existing line and insert
            // the new one.
            var bill = bills.Submit(new BillOfMaterial { ReferenceID = "Table", BillOfMaterialLines = { new BillOfMaterialLine { No = 1, Name = "Leg", Quantity = 4 } } });
            bill = bills.GetItemById(bill.Id, "BillOfMaterialLines");
            bill.BillOfMaterialLines.Single().Quantity = 3;
            bill.BillOfMaterialLines.Add(new BillOfMaterialLine { No = 2, Name = "Top", Quantity = 1 });
            bills.Submit(bill);
            Assert.Equal(new[] { "Leg:3", "Top:1" }, bills.GetItemById(bill.Id, "BillOfMaterialLines").BillOfMaterialLines.OrderBy(x => x.No).Select(x => x.Name + ":" + x.Quantity));

            var requests = container.Resolve<WorkOrderRequestService>();
            // Lines are submitted with No 2 before No 1. The expected Order values equal each
            // line's No, not its position in the list.
            var request = requests.Submit(new WorkOrderRequest { CustomerName = "Ana", WorkOrderRequestLines = { new WorkOrderRequestLine { No = 2, ItemCode = "B" }, new WorkOrderRequestLine { No = 1, ItemCode = "A" } } });
            var lines = requests.GetItemById(request.Id, "WorkOrderRequestLines").WorkOrderRequestLines;
            Assert.Equal(new[] { "A:1", "B:2" }, lines.OrderBy(x => x.Order).Select(x => x.ItemCode + ":" + x.Order));
        }

        [Fact]
        public void StockItemLists_AverageTheStockCostsAndConvertByTheProductCurrency()
        {
            // With rate 2, a cost of 6 in this currency is expected to show as 3.
            var euro = Save(new Currency { Name = "Euro", Symbol = "E", Rate = 2m });
            var iron = Material("IRON");
            var foreign = Material("FOREIGN");
            var desk = Save(new Product { ItemCode = "DESK", Name = "Desk", Type = ProductType.Physical, UnitPrice = 100m });
            // The currency is held in the product's dynamic properties, which are serialized
            // before the product is saved again.
            foreign.Dynamic.SetProperty("CurrencyId", euro.Id);
            foreign.Dynamic.Serialize();
            Save(foreign);
            // Iron: 10 at 2 and 30 at 4, so 40 in stock at a weighted cost of (20 + 120) / 40 =
            // 3.5, not the plain average of 3.
            Save(new Stock { ProductId = iron.Id, Quantity = 10, UnitCost = 2m });
            Save(new Stock { ProductId = iron.Id, Quantity = 30, UnitCost = 4m });
            Save(new Stock { ProductId = foreign.Id, Quantity = 5, UnitCost = 6m });
            // The desk's stock has no unit cost; its value is expected to come from the product's
            // unit price.
            Save(new Stock { ProductId = desk.Id, Quantity = 1 });
            // The culture is pinned to en-US for the assertions and restored in finally even if an
            // assertion fails, so later code on this thread keeps its culture.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            try
            {
                // Both services are created directly rather than through the container. The raw
                // list holds only Material products, keyed by item code.
                var raw = new RawMaterialStockItemService().Query(new QueryModel()).List.ToDictionary(x => x.ItemCode);
                Assert.False(raw.ContainsKey("DESK"));
                // A product without a currency is expected to show $ at rate 1.
                Assert.Equal(new object[] { 40.0, 3.5m, "$", 1m }, new object[] { raw["IRON"].Quantity, raw["IRON"].UnitCost, raw["IRON"].CurrencySymbol, raw["IRON"].CurrencyRate });
                // Foreign: the cost of 6 divided by rate 2 gives 3 for both the unit cost and the
                // currency value.
                Assert.Equal(new object[] { 3m, 3m, "E", 2m }, new object[] { raw["FOREIGN"].UnitCost, raw["FOREIGN"].CurrencyValue, raw["FOREIGN"].CurrencySymbol, raw["FOREIGN"].CurrencyRate });

                // The finished list holds only Physical products. The desk has no unit cost, but
                // its currency value is its unit price of 100.
                var finished = new FinishedGoodStockItemService().GetCollection().ToDictionary(x => x.ItemCode);
                Assert.False(finished.ContainsKey("IRON"));
                Assert.Null(finished["DESK"].UnitCost);
                Assert.Equal(100m, finished["DESK"].CurrencyValue);
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }
    }
}
