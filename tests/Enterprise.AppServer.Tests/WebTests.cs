using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using GarbeZo.Services;
using Grassland.Business.FNB;
using Grassland.Business.FNB.Applications;
using Grassland.Business.FNB.Domains;
using Microsoft.Practices.Prism.Regions;
using ObsaLin.Applications.Retail;
using Xunit;

namespace Enterprise.AppServer.Tests
{
    /// <summary>The server's endpoints through real HTTP on 127.0.0.1.</summary>
    [Collection("AppServer")]
    public class WebTests
    {
        private readonly AppServer server;

        /// <summary>
        /// xUnit passes the collection's single AppServer to every instance of this class.
        /// </summary>
        public WebTests(AppServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Submits a physical product named after its code, e.g. "API-1" gives "API-1 name", which
        /// the item-code test reads back.
        /// </summary>
        private Product product(string code, decimal price = 0m) =>
            server.Container.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = code, Name = code + " name", UnitPrice = price, Type = ProductType.Physical });

        [Fact]
        public void TheTokenEndpointSignsInAMemberAndOnlyABearerIsServed()
        {
            // A wrong password and an unknown user both give 400 BadRequest, not 401.
            Assert.Equal(HttpStatusCode.OK, server.Token(AppServer.User, AppServer.Password).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, server.Token(AppServer.User, "wrong").StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, server.Token("nobody", AppServer.Password).StatusCode);

            // Get signs in by default; with signedIn false the same route gives 401.
            Assert.Equal(HttpStatusCode.OK, server.Get("api/store").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, server.Get("api/store", signedIn: false).StatusCode);
        }

        [Fact]
        public void AnyEntityIsServedByItsRuntimeServiceController()
        {
            var item = product("SVC-1");
            product("SVC-2");

            // The route is service/{entity}/{id}, and the result's fields are camel-cased, so
            // ItemCode is read as "itemCode".
            Assert.Equal("SVC-1", (string)server.Json($"service/Product/{item.Id}")["itemCode"]);

            // The query model goes as escaped JSON in the query string. Searching ItemCode for
            // "SVC-" returns exactly the two products seeded here, under "list".
            var found = server.Json("service/Product/query?queryModel=" + Uri.EscapeDataString("{\"Type\":\"ItemCode\",\"SearchText\":\"SVC-\"}"))["list"];
            Assert.Equal(new[] { "SVC-1", "SVC-2" }, found.Select(x => (string)x["itemCode"]).OrderBy(x => x));

            // Enums are looked up beside the entity's type.
            Assert.Equal("Store", (string)server.Json("service/Stock/enumcollection?name=StockType")["1"]);

            // An entity name with no type behind it gives 404.
            Assert.Equal(HttpStatusCode.NotFound, server.Get("service/NoSuchEntity/1").StatusCode);
        }

        [Fact]
        public void AProductIsFoundByItsItemCode()
        {
            product("API-1", 12.5m);

            // The unit price comes back as "price": 12.5 here.
            var found = server.Json("api/product?itemCode=API-1");
            Assert.Equal("API-1 name", (string)found["name"]);
            Assert.Equal(12.5m, (decimal)found["price"]);

            // An unknown item code gives 400 BadRequest, not 404.
            Assert.Equal(HttpStatusCode.BadRequest, server.Get("api/product?itemCode=NO-SUCH").StatusCode);
        }

        [Fact]
        public void TransferRoutes_TakeTheProductInUnderItsSerialInItsCondition()
        {
            var store = server.Container.Resolve<IServiceBase<Store>>().Submit(new Store { Name = "Transfers" });
            var serials = server.Container.Resolve<IServiceBase<StockSerial>>();
            // Checks for 200 with the response body as the failure message, then loads the one
            // saved serial together with its stock.
            StockSerial moved(HttpResponseMessage response, string serial)
            {
                Assert.True(response.StatusCode == HttpStatusCode.OK, response.Content.ReadAsStringAsync().Result);
                return serials.GetCollection($"it.Serial = '{serial}'", "Stock").Single();
            }

            // The product model is not yet known, so the test expects a new product with item code
            // "TR-MODEL". The serial saved is InternalSerialNumber, not Serial, and the condition
            // "Faulty" becomes StockStatus.Faulty.
            var fresh = moved(server.Post("api/transfer/Transfer", new { ProductModel = "TR-MODEL", InternalSerialNumber = "TR-SN-1", Serial = "TR-EXT-1", CostPrice = 40m, ProductCondition = "Faulty", StoreId = store.Id, PurchaseOrderNumber = "PO-7", PurchaseOrderId = 7 }), "TR-SN-1");
            Assert.Equal(StockStatus.Faulty, fresh.Stock.Status);
            Assert.Equal(store.Id, fresh.Stock.StoreId);
            Assert.Equal("TR-MODEL", server.Container.Resolve<IServiceBase<Product>>().GetItemById(fresh.Stock.ProductId).ItemCode);

            var known = product("TR-KNOWN");
            // The product route takes an existing product by Id, and the condition
            // "PartiallyWorking" becomes PartiallyFaulty.
            var added = moved(server.Post("api/product/Transfer", new { Id = known.Id, InternalSerialNumber = "TR-SN-2", Serial = "TR-EXT-2", CostPrice = 5m, ProductCondition = "PartiallyWorking", StoreId = store.Id, PurchaseOrderNumber = "PO-8", PurchaseOrderId = 8 }), "TR-SN-2");
            Assert.Equal(StockStatus.PartiallyFaulty, added.Stock.Status);
            Assert.Equal(known.Id, added.Stock.ProductId);
        }

        [Fact]
        public void TheStockReportCoversOneStoreOrAll()
        {
            var item = product("STK-1");
            var stores = server.Container.Resolve<IServiceBase<Store>>();
            var first = stores.Submit(new Store { Name = "First" });
            var second = stores.Submit(new Store { Name = "Second" });
            var stocks = server.Container.Resolve<StockService>();
            stocks.Buy(item, new StockUnit { Quantity = 3, UnitValue = 1m, StoreId = first.Id }, new EntityLink());
            stocks.Buy(item, new StockUnit { Quantity = 5, UnitValue = 1m, StoreId = second.Id }, new EntityLink());

            // Three units go to the first store and five to the second; asking for the second
            // store gives a single row with quantity 5.
            var one = Assert.Single(server.Json($"api/Stock/Report?storeId={second.Id}&productId={item.Id}"));
            Assert.Equal(5, (double)one["quantity"]);
            Assert.Equal("Second", (string)one["storeName"]);

            // A storeId of 0 covers every store, so the rows sum to 3 + 5 = 8.
            var all = server.Json($"api/Stock/Report?storeId=0&productId={item.Id}");
            Assert.Equal(8, all.Sum(x => (double)x["quantity"]));
        }

        [Fact]
        public void AnOrderSentOrConfirmedFromTheOrderAppGoesOntoItsTableOnTheTableMap()
        {
            // As the shell's bootstrapper registers it, for FNBModule's side bar.
            server.Container.RegisterInstance<IRegionViewRegistry>(new RegionViewRegistry(CommonServiceLocator.ServiceLocator.Current));
            // Initializing FNBModule on the server's container makes its registrations available
            // to the order routes. It needs the region view registry registered just above.
            new FNBModule { Container = server.Container, RegionManager = new RegionManager() }.Initialize();
            var layout = new Layout();
            // The posts' orderPointId and RetrieveOrderPoint both use 7, the Number given here.
            layout.OrderPoints.Add(new OrderPoint { Number = 7, Name = "T7" });
            server.Container.Resolve<IServiceBase<Layout>>().Submit(layout);
            // The map the register shows (the WPF view over it is not made here).
            var map = server.Container.Resolve<OrderPointsLayoutVM>();
            map.Dispose();

            // Order sends Tea and Confirm sends Cake. The test expects both on table 7, in that
            // order, and the table Active.
            Assert.Equal(HttpStatusCode.OK, server.Post("api/POS/Order", new { orderPointId = 7, carts = new[] { new { item = "Tea", unitPrice = 2m, quantity = 3 } } }).StatusCode);
            Assert.Equal(HttpStatusCode.OK, server.Post("api/POS/Confirm", new { orderPointId = 7, carts = new[] { new { item = "Cake", unitPrice = 4m, quantity = 1 } } }).StatusCode);

            var table = map.RetrieveOrderPoint(7);
            Assert.Equal(new[] { "Tea", "Cake" }, table.ItemsOrdered.Select(x => x.Item));
            Assert.Equal(OrderPointStatus.Active, table.Status);
        }

        [Fact]
        public void AStockTakeConfirmSetsTheStockToTheCount()
        {
            var item = product("TAKE-1");
            var store = server.Container.Resolve<IServiceBase<Store>>().Submit(new Store { Name = "Counted" });
            server.Container.Resolve<StockService>().Buy(item, new StockUnit { Quantity = 5, UnitValue = 1m, StoreId = store.Id }, new EntityLink());

            // Counting 3 against an expected 5 with an empty serial must bring the product's stock
            // rows to a total of 3.
            Assert.Equal(HttpStatusCode.OK, server.Get($"api/Stock/StockTakeConfirm?productId={item.Id}&expected=5&actual=3&remark=counted&serial=").StatusCode);

            Assert.Equal(3, server.Container.Resolve<StockService>().GetCollection($"it.ProductId = {item.Id}").Sum(x => x.Quantity));
        }

        [Fact]
        public void CategoriesAndCurrenciesAreListed()
        {
            var categories = server.Container.Resolve<IServiceBase<ProductCategory>>();
            var drinks = categories.Submit(new ProductCategory { Name = "Drinks" });
            categories.Submit(new ProductCategory { Name = "Tea", ParentCategory_Id = drinks.Id });
            server.Container.Resolve<IServiceBase<Currency>>().Submit(new Currency { Name = "Euro", Symbol = "EUR", Rate = 1.1m });

            // The listing names a subcategory by its parent path, "Drinks > Tea". The currency is
            // checked through its service, not through an endpoint.
            Assert.Contains("Drinks > Tea", server.Json("api/Category").Select(x => (string)x["name"]));
            Assert.Contains("Euro", server.Container.Resolve<IServiceBase<Currency>>().GetCollection().Select(x => x.Name));
        }

        [Fact]
        public void TwoCategoriesSavedAsEachOthersParentAreListed()
        {
            var categories = server.Container.Resolve<IServiceBase<ProductCategory>>();
            var food = categories.Submit(new ProductCategory { Name = "Loop Food" });
            var drinks = categories.Submit(new ProductCategory { Name = "Loop Drinks", ParentCategory_Id = food.Id });
            // The two categories now name each other as parent. The test expects the listing still
            // to return, with "Loop Drinks > Loop Food" among the names.
            food.ParentCategory_Id = drinks.Id;
            categories.Submit(food);

            Assert.Contains("Loop Drinks > Loop Food", server.Json("api/Category").Select(x => (string)x["name"]));
        }
    }
}
