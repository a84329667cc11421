using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Text;
using System.Threading;
using BusinessAPI;
using FileOrganizer;
using FileOrganizer.Domains;
using Grassland.Domain;
using Grassland.Foundation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace Grassland.Client.Tests
{
    /// <summary>
    /// A server install (every module of its Modules that initializes under Mono) and a
    /// client install pointed at it, as README's start notes set them up, on a database of the tests
    /// dropped after them.
    /// </summary>
    public sealed class Installs : IDisposable
    {
        public readonly string Gateways = Path.Combine(Path.GetTempPath(), "gateways-" + Guid.NewGuid().ToString("N"));
        public readonly Install Server;
        public readonly Install Client;

        public Installs()
        {
            Directory.CreateDirectory(Gateways);
            dropDatabase();
            Server = new Install("server", new[] { "IsServer=True", "IsStandalone=False", "DataDirectoryPath=" + Path.Combine(Gateways, "data") }, true);
            // The server's own screens read its data on the thread that opened its hosts: the access
            // rights its gateway schema was seeded with (FileOrganizerContext's initializer).
            if (Server.Run(c => c.Resolve<IServiceBase<AccessRight>>().GetCollection().Count()) != 3)
                throw new InvalidOperationException("The server's gateway access rights are not there.");
            // Its first run: the document controls, each with the layout its type ships, as the first-run setup
            // (034 DataPreparationModule) prepares them, and the company its wizard (a window) saves.
            Server.Run(c =>
            {
                c.Resolve<Grassland.Services.GrasslandDocumentService>().PrepareDocumentControls();
                c.Resolve<IServiceBase<Grassland.Enterprise.Domain.CompanyProfile>>().Submit(new Grassland.Enterprise.Domain.CompanyProfile { Name = "Northwind" });
                return true;
            });
            Client = new Install("client", new[] { "IsClient=True", "IsStandalone=False", "ServerAddress=127.0.0.1:8520" }, false);
        }

        public void Dispose()
        {
            Client.Dispose();
            Server.Dispose();
            dropDatabase();
            Directory.Delete(Gateways, true);
        }

        /// <summary>The first value the query gives on the server's database.</summary>
        public static object Query(string sql, int id) => run(Install.Database, sql, id);

        private static void dropDatabase() => run("postgres", "DROP DATABASE IF EXISTS " + Install.Database + " WITH (FORCE)", 0);

        private static object run(string database, string sql, int id)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=grassland;Password=grassland;Pooling=false;Database=" + database))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("id", id);
                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }

    /// <summary>
    /// The client install's calls through 004's clients and guard, as its bootstrapper registers
    /// them, to the hosts the server install opens; each result computed from the server's database.
    /// </summary>
    /// <summary>
    /// The tests of the installs and of the hosts they open, one at a time, on one server and client install:
    /// under Mono a net.tcp host opened in an application domain after another domain's host was unloaded
    /// brings the process down.
    /// </summary>
    [CollectionDefinition("Hosts")]
    public class Hosts : ICollectionFixture<Installs>
    {
    }

    [Collection("Hosts")]
    public class InstallTests
    {
        private readonly Installs installs;

        public InstallTests(Installs installs)
        {
            this.installs = installs;
        }

        [Fact]
        public void LogIn_ThroughTheClientGuard_TakesTheRightPasswordOnly()
        {
            Assert.Equal("GrasslandClientSecurityGuard True False True clerk", installs.Client.Run(c =>
            {
                var guard = c.Resolve<IGrasslandSecurityGuard>();
                return string.Join(" ", guard.GetType().Name, guard.CreateUser("clerk", "Secret-1", "clerk@example.com"),
                    guard.Authenticate("clerk", "wrong"), guard.Authenticate("clerk", "Secret-1"), guard.CurrentUser);
            }));
        }

        [Fact]
        public void Crud_OnAGateway_GoesThroughTheStandardClient_ToTheServersDatabase()
        {
            var id = installs.Client.Run((c, folder) =>
            {
                var gateways = c.Resolve<IServiceBase<FileOrganizerConfiguration>>();
                if (!(gateways is StandardClient<FileOrganizerConfiguration>)) throw new InvalidOperationException(gateways.GetType().FullName);
                var gateway = gateways.Submit(new FileOrganizerConfiguration { Name = "Invoices", DestinationPath = folder, Audit = new GrasslandAudit { CreatedBy = "clerk", UpdatedBy = "clerk" } });
                return gateway.Id;
            }, installs.Gateways);
            Assert.NotEqual(0, id);

            Assert.Equal("Invoices " + installs.Gateways, Installs.Query("SELECT \"Name\" || ' ' || \"DestinationPath\" FROM dbo.\"FileOrganizerConfigurations\" WHERE \"Id\" = @id", id));

            Assert.Equal("Invoices 1 0", installs.Client.Run((c, key) =>
            {
                var gateways = c.Resolve<IServiceBase<FileOrganizerConfiguration>>();
                var gateway = gateways.GetItemById(key);
                var listed = gateways.GetCollection().Count(x => x.Id == key);
                ((IDeleteService<FileOrganizerConfiguration>)gateways).Delete(gateway);
                return gateway.Name + " " + listed + " " + gateways.GetCollection().Count(x => x.Id == key);
            }, id));
            // An audited record is deleted by its flag.
            Assert.Equal(true, Installs.Query("SELECT \"Audit_Deleted\" FROM dbo.\"FileOrganizerConfigurations\" WHERE \"Id\" = @id", id));
        }

        /// <summary>
        /// 021's document manager, built by the client's container: its report reads the company
        /// profile (the server's first run saved it) and the purchase orders through the paged services, from the server.
        /// </summary>
        [Fact]
        public void ADocumentManager_OnTheClient_ReadsItsReportFromTheServer()
        {
            var orders = installs.Server.Run(c => c.Resolve<IServiceBase<Grassland.Enterprise.Domain.PurchaseOrder>>().GetCollection().Count());
            Assert.Equal("Northwind " + orders + " 1", installs.Client.Run(c =>
            {
                IDictionary<string, object> data = new System.Dynamic.ExpandoObject();
                data["Start"] = DateTime.Today.AddDays(-1);
                data["End"] = DateTime.Today.AddDays(1);
                data["DateRange"] = "today";
                var view = new DocumentViewData { DocumentType = "PurchaseOrderListReport", Data = data };
                var manager = (IDocumentViewModule)c.Resolve(Type.GetType("GarbeZo.Applications.ERPDocumentManager, GarbeZo.Applications", true));
                var report = manager.GetReportData(view);
                // The parameters open with the company's name; the one data set holds the orders.
                return report.Item3[0].Item2 + " " + ((System.Collections.ICollection)report.Item2[0].Item2).Count
                    + " " + c.Resolve<IAsyncServiceBase<Grassland.Enterprise.Domain.CompanyProfile>>().GetAsyncCollectionCount();
            }));
        }

        [Fact]
        public void AFileStreamedUp_ArrivesUnderTheServersGateway_AndComesBack()
        {
            // Over 100 kB, past the 8 KB a binding reads by default.
            var text = string.Concat(Enumerable.Repeat("Invoice 17, paid.\n", 6000));
            var arrived = installs.Client.Run((c, arguments) =>
            {
                var gateway = c.Resolve<IServiceBase<FileOrganizerConfiguration>>().Submit(new FileOrganizerConfiguration
                {
                    Name = "Uploads", DestinationPath = arguments[0], Audit = new GrasslandAudit { CreatedBy = "clerk", UpdatedBy = "clerk" }
                });
                var streams = c.Resolve<StreamProxy>();
                streams.TransferFileWithMessageContract(new FileUploadMessage
                {
                    Filename = "note.txt",
                    PayLoad = new Dictionary<string, string> { { "GatewayId", gateway.Id.ToString() }, { "Path", Path.Combine("2026", "note.txt") }, { "UploadBy", "clerk" } },
                    FileByteStream = new MemoryStream(Encoding.UTF8.GetBytes(arguments[1]))
                });
                var download = streams.DownloadFile(new FileDownload
                {
                    FileName = Path.Combine(arguments[0], "2026", "note.txt"),
                    PayLoad = new Dictionary<string, string> { { "GatewayId", gateway.Id.ToString() }, { "DownloadBy", "clerk" } }
                });
                using (var reader = new StreamReader(download))
                    arguments[1] = reader.ReadToEnd();
                // A file outside the gateway is refused, and the refusal reaches the caller.
                try
                {
                    streams.DownloadFile(new FileDownload
                    {
                        FileName = Path.Combine(arguments[0], "..", "elsewhere.txt"),
                        PayLoad = new Dictionary<string, string> { { "GatewayId", gateway.Id.ToString() }, { "DownloadBy", "clerk" } }
                    });
                    return arguments[1] + " | not refused";
                }
                catch (FaultException)
                {
                    return arguments[1] + " | refused";
                }
            }, new[] { installs.Gateways, text });

            Assert.Equal(text, File.ReadAllText(Path.Combine(installs.Gateways, "2026", "note.txt")));
            Assert.Equal(text + " | refused", arrived);
        }

        /// <summary>
        /// A second server install on this machine cannot open its hosts (the first holds their
        /// ports): it logs why, and its own screens still get their services.
        /// </summary>
        [Fact]
        public void ASecondServer_WhoseHostsCannotOpen_LogsWhy_AndStillServesItsOwnScreens()
        {
            using (var second = new Install("second", new[] { "IsServer=True", "IsStandalone=False" }, true))
            {
                Assert.Equal(3, second.Run(c => c.Resolve<IServiceBase<AccessRight>>().GetCollection().Count()));
                Assert.Contains("System.Net.Sockets.SocketException", File.ReadAllText(Path.Combine(second.Folder, "error.log")));
            }
        }

        /// <summary>
        /// At the address of its endpoint in the server's configuration: a purchase request is saved
        /// in the server's database, and answered with its document number.
        /// </summary>
        [Fact]
        public void BusinessAPIService_AnswersAtItsConfiguredEndpoint()
        {
            var address = installs.Server.Run(c => ((ServicesSection)ConfigurationManager.GetSection("system.serviceModel/services"))
                .Services["BusinessAPIExtension.BusinessAPIService"].Endpoints[0].Address.ToString());
            var factory = new ChannelFactory<IBusinessAPI>(new NetTcpBinding(SecurityMode.None), address);
            var request = new PurchaseRequest { Id = 17, Reference = "SL-17" };
            request.Items.Add(new PurchaseRequestItem { ItemName = "Pump", Quantity = 2, UnitPrice = 15m });
            var documentId = factory.CreateChannel().PurchaseRequest(request);
            factory.Close();

            Assert.Matches(@"^PR \d{5}$", documentId);
            Assert.Equal("SL-17 Pump " + documentId, installs.Server.Run((c, id) =>
            {
                var saved = c.Resolve<IServiceBase<Grassland.Enterprise.Domain.PurchaseRequisition>>().GetCollection(null, "Lines").Single(x => x.Reference == "SL-17");
                return saved.Reference + " " + saved.Lines.Single().Item + " " + saved.Document.DocumentId;
            }, documentId));
        }

        /// <summary>
        /// 003's route on its web host in the server install, beside 006's assembly (its own Transfer
        /// controller): the product is taken in under its serial in its condition, on a server whose
        /// settings keep quantities by stock (serials are kept only so); its external serial is taken once.
        /// </summary>
        [Fact]
        public void TheAppServersTransferRoute_TakesTheProductIn_AndRefusesItsExternalSerialTwice()
        {
            var storeId = installs.Server.Run(c =>
            {
                c.Resolve<IConfigurationManager>().Set<GarbeZo.Common.ERPConfiguration>().Configure(x => x.Inventory.QuantityStoring, GarbeZo.Common.StockQuantityStoring.Stock);
                return c.Resolve<IServiceBase<Grassland.Enterprise.Domain.Store>>().Submit(new Grassland.Enterprise.Domain.Store { Name = "Transfers" }).Id;
            });
            var (status, body) = postToAppServer("api/transfer/Transfer", new { ProductModel = "TR-MODEL", InternalSerialNumber = "TR-SN-1", Serial = "TR-EXT-1", CostPrice = 40m, ProductCondition = "Faulty", StoreId = storeId, PurchaseOrderNumber = "PO-7", PurchaseOrderId = 7 });
            Assert.True(status == HttpStatusCode.OK, body);

            Assert.Equal("TR-MODEL Faulty " + storeId, installs.Server.Run(c =>
            {
                var stock = c.Resolve<IServiceBase<Grassland.Enterprise.Domain.StockSerial>>().GetCollection("it.Serial = 'TR-SN-1'", "Stock").Single().Stock;
                return c.Resolve<IServiceBase<Grassland.Enterprise.Domain.Product>>().GetItemById(stock.ProductId).ItemCode + " " + stock.Status + " " + stock.StoreId;
            }));

            // Another product under the same external serial is refused, as a duplicate internal serial is.
            (status, body) = postToAppServer("api/transfer/Transfer", new { ProductModel = "TR-MODEL-2", InternalSerialNumber = "TR-SN-2", Serial = "TR-EXT-1", CostPrice = 40m, StoreId = storeId });
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Contains("Serial Number duplicate", body);
        }

        [Fact]
        public void AnInvoiceWithTwoLines_PostedToTheAppServer_IsAnsweredSavedWithItsLinesAndTotal()
        {
            var (status, body) = postToAppServer("service/Invoice", new { invoiceLines = new[] { new { item = "Tea", unitValue = 12.75m, quantity = 2 }, new { item = "Cake", unitValue = 17m, quantity = 3 } } });
            Assert.True(status == HttpStatusCode.OK, body);

            var invoice = JObject.Parse(body);
            Assert.NotEqual(0, (int)invoice["id"]);
            Assert.Equal(new[] { "Tea", "Cake" }, invoice["invoiceLines"].Select(x => (string)x["item"]));
            Assert.Equal(76.5m, (decimal)invoice["currency"]["total"]);
        }

        /// <summary>
        /// The body as JSON to 003's web host of the server install (its WebModule, on 11995), with the
        /// bearer token /token gives a user of the server.
        /// </summary>
        private (HttpStatusCode, string) postToAppServer(string path, object body)
        {
            installs.Server.Run(c => c.Resolve<IGrasslandSecurityGuard>().CreateUser("webclerk", "Secret-2", "webclerk@example.com"));
            using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:11995/") })
            {
                HttpResponseMessage token = null;
                // WebModule opens its host on a task of its own.
                for (var tries = 0; token == null; tries++)
                    try
                    {
                        token = client.PostAsync("token", new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = "webclerk", ["password"] = "Secret-2" })).Result;
                    }
                    catch (AggregateException) when (tries < 100)
                    {
                        Thread.Sleep(300);
                    }
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)JObject.Parse(token.Content.ReadAsStringAsync().Result)["access_token"]);
                var response = client.PostAsync(path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
                return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
