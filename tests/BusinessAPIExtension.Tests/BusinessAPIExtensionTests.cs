/*
 * Drives the business API and the synchronization module end to end over the shared test database.
 * Each test builds a Unity container of the branch server's services with Container, hosts a WCF
 * service from it on a loopback net.tcp port with Host, and calls it through a channel from
 * Client. The synchronization tests also host a central server from a second container whose
 * customer or bill services are in-memory lists, so the assertions can read what the branch
 * uploaded. Configuration changes go in through Container's callback, or through
 * IConfigurationManager afterwards, but before the module is initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading.Tasks;
using BusinessAPI;
using GarbeZo.Common;
using GarbeZo.Services;
using GarbeZo.Services.DTOServices;
using Grassland.Business;
using Grassland.Client;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Host;
using Grassland.Services;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Events;
using ObsaLin.Services;
using Xunit;
using Stock = Grassland.Enterprise.Domain.Stock;

namespace BusinessAPIExtension.Tests
{
    /// <summary>
    /// xUnit gives every test of the "Database" collection the one DatabaseFixture and runs them
    /// one at a time, so rows written by one test are still there for the next.
    /// </summary>
    [Collection("Database")]
    public class BusinessAPIExtensionTests
    {
        /// <summary>
        /// License manager that never rechecks, validates nothing and returns null for a license
        /// check and for features. It is both registered in the container and passed straight to
        /// the configuration manager.
        /// </summary>
        class NoRecheck : ILicenseManager
        {
            public bool Rechecking => false;
            public void Validate() { }
            public LicenseValidationResult CheckLicense(bool reload = false) => null;
            public string GetFeatures(string key) => null;
        }

        /// <summary>
        /// The branch server's services, as the module's host resolves them.
        /// </summary>
        static IUnityContainer Container(GrasslandLocalSettingsManager settings, Action<IConfigurationManager> configure = null)
        {
            // The same interface is mapped four times, one unnamed and three by name, so each name
            // resolves its own context type; the unnamed mapping and "GarbeZoData" both give
            // EnterpriseContext.
            var container = new UnityContainer();
            container.RegisterType<IGrasslandDataContext, GrasslandDataContext>("Data");
            container.RegisterType<IGrasslandDataContext, EnterpriseContext>();
            container.RegisterType<IGrasslandDataContext, EnterpriseContext>("GarbeZoData");
            container.RegisterType<IGrasslandDataContext, CRMContext>("ObsaLinData");
            container.RegisterInstance<ILicenseManager>(new NoRecheck());
            // One guard instance serves both interfaces, so authentication and security checks
            // share its state.
            var guard = new GrasslandClientSecurityGuard(settings);
            container.RegisterInstance<IGrasslandAuthenticationManager>(guard);
            container.RegisterInstance<IGrasslandSecurityGuard>(guard);
            container.RegisterInstance<ILocalSettingsManager>(settings);
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance(new ExceptionManager());
            // The open generic mapping supplies ServiceBase<T> for any entity. The four closed
            // mappings below take precedence for their entities, because Unity looks up the exact
            // closed type before the open one.
            container.RegisterType(typeof(IServiceBase<>), typeof(ServiceBase<>));
            container.RegisterType<IServiceBase<PurchaseRequisition>, PurchaseRequisitionService>();
            container.RegisterType<IServiceBase<WorkInProgressDocumentSelectionItem>, WorkInProgressDocumentService>();
            container.RegisterType<IServiceBase<Invoice>, InvoiceService>();
            container.RegisterType<IServiceBase<ProductProcessDTO>, ProductProcessDTOService>();

            // The configuration manager is built directly over a settings service resolved from
            // the container, so configure can change settings before the instance is registered.
            // Every later resolve of IConfigurationManager returns this same object.
            var configuration = new GrasslandConfigurationManager(container.Resolve<ServiceBase<ConfigurationSetting>>(), new ExceptionManager(), settings, new NoRecheck());
            // With no callback, the settings are left as they are.
            configure?.Invoke(configuration);
            container.RegisterInstance<IConfigurationManager>(configuration);

            // Controls are added only when missing, because the database outlives each test. The
            // format is the first two letters uppercased plus a five-digit number:
            // "PurchaseRequisition" gives "PU {0:D5}", which formats as ids such as "PU 00001" and
            // matches the tests' ^PU \d{5}$.
            var documents = container.Resolve<GrasslandDocumentService>();
            foreach (var type in new[] { "PurchaseRequisition", "Invoice" })
                if (!documents.CheckDocumentControlExists(type))
                    documents.AddDocumentControl(type, type, type.Substring(0, 2).ToUpper() + " {0:D5}", "-{0:D2}");
            return container;
        }

        /// <summary>
        /// Serves TService from the container on a free port of 127.0.0.1; returns the host and its address.
        /// </summary>
        static UnityServiceHost Host<TService, TContract>(IUnityContainer container, out string address)
        {
            // Port 0 makes the system pick a free port; the listener is stopped straight away so
            // the WCF host can bind that number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // The address has no scheme. The synchronization tests store this same string as the
            // server address and compare settings.ServerAddress with it.
            address = "127.0.0.1:" + port;
            var host = new UnityServiceHost(typeof(TService)) { Container = container };
            // The endpoint path is the service class name, so Client's fixed "/BusinessAPIService"
            // path reaches it only when TService is BusinessAPIService. Security is None here and
            // in Client, so the two bindings agree.
            host.AddServiceEndpoint(typeof(TContract), new NetTcpBinding(SecurityMode.None), "net.tcp://" + address + "/" + typeof(TService).Name);
            host.Open();
            return host;
        }

        /// <summary>
        /// Each call makes a new channel to the endpoint that Host adds for BusinessAPIService.
        /// </summary>
        static IBusinessAPI Client(string address) =>
            new ChannelFactory<IBusinessAPI>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + address + "/BusinessAPIService").CreateChannel();

        [Fact]
        public void PurchaseRequest_SubmitsARequisitionWithItsIntegrationIdAndLines()
        {
            var c = Container(new GrasslandLocalSettingsManager());
            using (Host<BusinessAPIService, IBusinessAPI>(c, out var address))
            {
                // The test expects Id to come back as the requisition's dynamic "IntegrationId",
                // Reference as its reference, and each item as one line named by ItemName.
                var request = new PurchaseRequest { Id = 42, Reference = "Job 7" };
                request.Items.Add(new PurchaseRequestItem { ItemName = "Pump", Description = "Spare pump", Quantity = 2, UnitPrice = 15m });

                var documentId = Client(address).PurchaseRequest(request);

                // The id comes from the "PU {0:D5}" document control that Container adds.
                Assert.Matches(@"^PU \d{5}$", documentId);
                // The query uses Entity Framework's "it" alias and includes "Lines", so the lines
                // load with the requisition; Single requires exactly one requisition for the id.
                var saved = c.Resolve<IServiceBase<PurchaseRequisition>>().GetCollection($"it.Document.DocumentId = '{documentId}'", "Lines").Single();
                Assert.Equal("Job 7", saved.Reference);
                Assert.Equal(PurchaseRequisitionStatus.Open, saved.Status);
                Assert.Equal(42, saved.Dynamic.GetProperty<int>("IntegrationId"));
                var line = Assert.Single(saved.Lines);
                Assert.Equal("Pump", line.Item);
                Assert.Equal(2, line.Quantity);
            }
        }

        [Fact]
        public void WorkInProgressStock_IsFoundBySerialUntilTakenAndThenInvoicedLineByLine()
        {
            var c = Container(new GrasslandLocalSettingsManager());
            var store = c.Resolve<IServiceBase<Store>>().Submit(new Store { Name = "Service" });
            var product = c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = "PUMP-1", Name = "Pump", Type = ProductType.Physical });
            var stocks = c.Resolve<StockService>();
            // Each stock has quantity 1 and exactly one serial, so a serial search points at a
            // single stock row.
            Stock newStock(string serial) => stocks.Submit(new Stock
            {
                ProductId = product.Id, StoreId = store.Id, Quantity = 1, UnitCost = 12.5m, Unit = "PCS",
                Serials = new List<StockSerial> { new StockSerial { Serial = serial } }
            });
            var first = newStock("SN-001");
            newStock("SN-002");

            using (Host<BusinessAPIService, IBusinessAPI>(c, out var address))
            {
                var api = Client(address);
                // The search result carries the stock's id, the product's item code as Item and
                // the unit cost as Cost; an unknown serial gives null.
                var found = api.SerialSearch("SN-001");
                Assert.Equal(first.Id, found.Id);
                Assert.Equal("PUMP-1", found.Item);
                Assert.Equal(12.5m, found.Cost);
                Assert.Null(api.SerialSearch("SN-404"));

                // Both stocks are passed back as the search returned them and moved into work in
                // progress, linked to "SVC-7" with id 7.
                var taken = new[] { "SN-001", "SN-002" }.Select(api.SerialSearch).ToList();
                api.StockWorkInProgress(taken, "SVC-7", 7);

                // Stock in work in progress is no longer offered.
                Assert.Null(api.SerialSearch("SN-001"));
                // The invoice is linked to the work in progress through LinkedDocument. The test
                // expects that link as the invoice's remark and one line per taken stock.
                var invoiceId = api.CreateInvoice(new DocumentDTO { CustomerName = "Acme", CustomerContact = "Ann", LinkedDocument = "SVC-7" }).DocumentId;

                Assert.Matches(@"^IN \d{5}$", invoiceId);
                var invoice = c.Resolve<IServiceBase<Invoice>>().GetCollection($"it.Document.DocumentId = '{invoiceId}'", "InvoiceLines").Single();
                Assert.Equal("Acme", invoice.CustomerName);
                Assert.Equal("SVC-7", invoice.Remark);
                var lines = invoice.InvoiceLines.OrderBy(x => x.No).ToList();
                Assert.Equal(new int?[] { 1, 2 }, lines.Select(x => x.No));
                // The tuple compares item code, unit value 12.5 and quantity 1.0 for each line in
                // one check.
                Assert.All(lines, x => Assert.Equal(("PUMP-1", 12.5m, 1.0), (x.Item, x.UnitValue, x.Quantity)));
                // Serials are flattened from each line's dynamic "Serials" list and sorted, so the
                // check does not depend on which line holds which serial.
                Assert.Equal(new[] { "SN-001", "SN-002" }, lines.SelectMany(x => x.Dynamic.GetProperty<List<string>>("Serials")).OrderBy(x => x));

                // Nor taken twice (last: the call faults the channel).
                Assert.Throws<FaultException>(() => api.StockWorkInProgress(taken, "SVC-8", 8));
                // After the refused second take, the first stock still links to "SVC-7", so the
                // failed call did not relink it.
                Assert.Equal("SVC-7", stocks.GetItemById(first.Id).Link.ItemIdentifier);
            }
        }

        [Fact]
        public void Synchronization_UploadsChangedCustomersToTheConfiguredServerMatchingThemByName()
        {
            // Second container for the central server. The in-memory list is registered under both
            // service interfaces, so GrasslandCenter resolved from it reads and writes that list.
            var central = new UnityContainer();
            var remote = new RemoteCustomers();
            // The central copy of "Shared Co" has an old email; the branch's customer of the same
            // name must replace it, not be added beside it.
            remote.Submit(new Customer { Name = "Shared Co", Email = "old@central" });
            central.RegisterInstance<IServiceBase<Customer>>(remote);
            central.RegisterInstance<ICollectionService<Customer>>(remote);

            using (Host<GrasslandCenter, IGrasslandCenter>(central, out var address))
            {
                // Starts empty; the assertion below expects the synchronization run to set it to
                // the configured address.
                var settings = new GrasslandLocalSettingsManager { ServerAddress = "" };
                var c = Container(settings, configuration =>
                {
                    // Sets the central address, enables customers, and turns on only the upload
                    // direction.
                    configuration.Set<BusinessAPIConfiguration>().Configure(x => x.Synchronization.ServerAddress, address);
                    configuration.Set<BusinessAPIConfiguration>().Configure(x => x.Synchronization.Customer.Enable, true);
                    configuration.Set<BusinessAPIConfiguration>().Configure(x => x.Synchronization.Customer.SyncToServer, true);
                });
                var customers = c.Resolve<IServiceBase<Customer>>();
                customers.Submit(new Customer { Name = "Shared Co", Email = "new@branch" });
                customers.Submit(new Customer { Name = "New Co" });

                // The module gets the container and settings directly; Initialize must run before
                // SynchronizationManager is used.
                var module = new SynchronizationModule { Container = c, LocalSettingsManager = settings };
                module.Initialize();
                module.SynchronizationManager.Synchronize();

                Assert.Equal(address, settings.ServerAddress);
                // Both branch customers reach the central list, and "Shared Co" appears once,
                // because the upload matched it by name.
                Assert.Equal(new[] { "New Co", "Shared Co" }, remote.Items.Select(x => x.Name).OrderBy(x => x));
                Assert.Equal("new@branch", remote.Items.Single(x => x.Name == "Shared Co").Email);
            }
        }

        [Fact]
        public void Synchronization_DoesNotDownloadACustomerAgainOnTheNextRunOnceItWasTaken()
        {
            var central = new UnityContainer();
            var remote = new RemoteCustomers();
            // RemoteCustomers returns this customer to a changed-since query only while its
            // UpdatedDate, a minute before the test, is later than the date in the query.
            remote.Submit(new Customer { Name = "Far Co", Email = "central@far" }).Audit.UpdatedDate = DateTime.Now.AddMinutes(-1);
            central.RegisterInstance<IServiceBase<Customer>>(remote);
            central.RegisterInstance<ICollectionService<Customer>>(remote);

            using (Host<GrasslandCenter, IGrasslandCenter>(central, out var address))
            {
                var settings = new GrasslandLocalSettingsManager { ServerAddress = "" };
                var c = Container(settings, configuration =>
                {
                    configuration.Set<BusinessAPIConfiguration>().Configure(x => x.Synchronization.ServerAddress, address);
                    configuration.Set<BusinessAPIConfiguration>().Configure(x => x.Synchronization.Customer.Enable, true);
                    // Only the download direction is on, so the branch takes central customers and
                    // sends none back.
                    configuration.Set<BusinessAPIConfiguration>().Configure(x => x.Synchronization.Customer.SyncToClient, true);
                });
                var module = new SynchronizationModule { Container = c, LocalSettingsManager = settings };
                module.Initialize();
                module.SynchronizationManager.Synchronize();

                // The branch corrects the address; the central office has not changed the customer since.
                var customers = c.Resolve<IServiceBase<Customer>>();
                // The downloaded copy is found on the branch by name and edited there.
                var taken = customers.GetCollection("it.Name = 'Far Co'").Single();
                taken.Email = "branch@far";
                customers.Submit(taken);
                // If this second run downloaded "Far Co" again, the branch's email would be
                // overwritten, which the assertion below rules out.
                module.SynchronizationManager.Synchronize();

                Assert.Equal("branch@far", customers.GetCollection("it.Name = 'Far Co'").Single().Email);
            }
        }

        [Fact]
        public void Synchronization_SendsACashBillWhoseSerialAnotherBranchHasOnTheServer()
        {
            // On a thread of its own: under Mono a net.tcp host or channel leaves a transaction open on its thread.
            Task.Factory.StartNew(() =>
            {
                // GetResult waits for the task and rethrows any assertion failure from it, so the
                // test fails on the calling thread.
                var settings = new GrasslandLocalSettingsManager { ServerAddress = "" };
                var c = Container(settings, configuration =>
                {
                    // Sales bills are enabled too, and the central container serves an empty
                    // sales-bill list under both interfaces.
                    configuration.Set<BusinessAPIConfiguration>().Configure(x => x.Synchronization.SalesBill.Enable, true);
                    configuration.Set<BusinessAPIConfiguration>().Configure(x => x.Synchronization.CashBill.Enable, true);
                    configuration.Set<BusinessAPIConfiguration>().Configure(x => x.Synchronization.CashBill.SyncToServer, true);
                    // The branch's bill id "CB 00001" begins with this initial; RemoteBills
                    // answers a LIKE query by prefix on the document id.
                    configuration.Set<BusinessAPIConfiguration>().Configure(x => x.Synchronization.CashBillDocumentInitial, "CB");
                });
                c.Resolve<IServiceBase<CashBill>>().Submit(new CashBill { Document = { Serial = 1, DocumentId = "CB 00001" } });
                var central = new UnityContainer();
                var remote = new RemoteBills<CashBill>();
                // Another branch's bill on the central list has the same serial 1 but the id "CA
                // 00001". The test expects the branch's bill to be sent anyway, so a serial match
                // alone must not count as already present.
                remote.Submit(new CashBill { Document = { Serial = 1, DocumentId = "CA 00001" } });
                var salesBills = new RemoteBills<SalesBill>();
                central.RegisterInstance<IServiceBase<CashBill>>(remote).RegisterInstance<ICollectionService<CashBill>>(remote);
                central.RegisterInstance<IServiceBase<SalesBill>>(salesBills).RegisterInstance<ICollectionService<SalesBill>>(salesBills);

                using (Host<GrasslandCenter, IGrasslandCenter>(central, out var address))
                {
                    // The address is known only once the host is open; it is set here, before
                    // Initialize.
                    c.Resolve<IConfigurationManager>().Set<BusinessAPIConfiguration>().Configure(x => x.Synchronization.ServerAddress, address);
                    var module = new SynchronizationModule { Container = c, LocalSettingsManager = settings };
                    module.Initialize();
                    module.SynchronizationManager.Synchronize();

                    Assert.Equal(new[] { "CA 00001", "CB 00001" }, remote.Items.Select(x => x.Document.DocumentId).OrderBy(x => x));
                }
            }, TaskCreationOptions.LongRunning).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The central server's bills: a list, filtered by the synchronizer's changed-since, serial and document id queries.
        /// </summary>
        class RemoteBills<T> : IServiceBase<T>, ICollectionService<T> where T : GrasslandDocumentable, new()
        {
            public readonly List<T> Items = new List<T>();

            /// <summary>
            /// Splits the query on " AND " and keeps an item only when every part matches. A
            /// changed-since part matches any item, a serial part needs an equal serial, and a LIKE
            /// part prefix-matches the text between its first quotes with trailing '%' removed. Any
            /// other part matches nothing. Example: "it.Document.Serial = 1 AND
            /// it.Document.DocumentId LIKE 'CB%'" keeps "CB 00001" but not "CA 00001".
            /// </summary>
            public IEnumerable<T> GetCollection(string query = null, params string[] includes) =>
                Items.Where(x => query.Split(new[] { " AND " }, StringSplitOptions.None).All(q => q.StartsWith("it.Audit.UpdatedDate > ")
                    || q == $"it.Document.Serial = {x.Document.Serial}"
                    || q.StartsWith("it.Document.DocumentId LIKE '") && x.Document.DocumentId.StartsWith(q.Split('\'')[1].TrimEnd('%')))).ToList();

            public T Submit(T model)
            {
                // Ids follow the list length from 100: the first bill gets 100, the second 101.
                model.Id = Items.Count + 100;
                Items.Add(model);
                return model;
            }

            /// <summary>
            /// The members the tests do not expect to be called throw NotSupportedException.
            /// </summary>
            public T GetItemById(int? id, string[] includes = null) => throw new NotSupportedException();
            public T GetItem(string id, string[] includes = null) => throw new NotSupportedException();
            public IResultSet<T> Query(QueryModel query) => throw new NotSupportedException();
            public void Delete(T item) => throw new NotSupportedException();
        }

        /// <summary>
        /// The central server's customers: a list, filtered by the synchronizer's name or changed-since query.
        /// </summary>
        class RemoteCustomers : IServiceBase<Customer>, ICollectionService<Customer>
        {
            public readonly List<Customer> Items = new List<Customer>();

            /// <summary>
            /// A null query returns every customer, a name query needs an exact name, and a
            /// changed-since query parses the date between the first quotes and keeps customers
            /// updated after it.
            /// </summary>
            public IEnumerable<Customer> GetCollection(string query = null, params string[] includes) =>
                Items.Where(x => query == null || query == $"it.Name = '{x.Name}'"
                    || query.StartsWith("it.Audit.UpdatedDate > ") && x.Audit.UpdatedDate > DateTime.Parse(query.Split('\'')[1])).ToList();

            public Customer Submit(Customer model)
            {
                // Any customer with the same id is removed first, so resubmitting replaces it. A
                // new customer (id 0) gets the count plus 100: with "Shared Co" at 100, "New Co"
                // gets 101.
                Items.RemoveAll(x => x.Id == model.Id);
                if (model.Id == 0) model.Id = Items.Count + 100;
                Items.Add(model);
                return model;
            }

            public Customer GetItemById(int? id, string[] includes = null) => throw new NotSupportedException();
            public Customer GetItem(string id, string[] includes = null) => throw new NotSupportedException();
            public IResultSet<Customer> Query(QueryModel query) => throw new NotSupportedException();
            public void Delete(Customer item) => throw new NotSupportedException();
        }
    }
}
