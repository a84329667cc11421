/*
 * Brings up the application server in-process once for the "AppServer" collection. It rebuilds the
 * database from nothing, registers the services the server resolves, starts WebModule and blocks
 * until the port accepts connections. Tests then reach it over HttpClient. Get and Post attach a
 * bearer token that is fetched once with the fixture's own user, and Json also asserts a 200
 * reply. Dispose stops the module and drops the database.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Web.Configuration;
using System.Web.Security;
using Enterprise.AppServer;
using GarbeZo.Common;
using GarbeZo.Services;
using Grassland.Business;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Security;
using Grassland.Services;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.Security;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.UnityExtensions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.AppServer.Tests
{
    /// <summary>
    /// The application server as the shell starts it: its own database (GrasslandConnection, made here
    /// and dropped after the tests) with a user made through the membership provider, the services a
    /// server registers, and WebModule listening on a free port (RuntimeStorage "PortNumber").
    /// </summary>
    public sealed class AppServer : IDisposable
    {
        /// <summary>
        /// Database.Exists and Database.Delete use this connection name to reset the database.
        /// </summary>
        public const string Connection = "name=GrasslandConnection";
        public const string User = "clerk";
        public const string Password = "counter secret";

        public readonly IUnityContainer Container = new UnityContainer();
        public readonly HttpClient Client;
        private readonly WebModule module;

        public AppServer()
        {
            // EF lists the types of FNB's assembly (the table map's data), which holds views too.
            FileOrganizer.Tests.WpfShadow.Install();
            // The program loads both web hosts' assemblies (006's beside 003's, beside Grassland.exe).
            Assembly.Load("FileOrganizer");
            // The membership and role providers are set up before the user is created below.
            MonoWebConfiguration();
            // Every run starts from an empty database. GrasslandDataContext's initializer makes
            // its tables, and EnterpriseContext's tables are made by executing the create script
            // generated from its model.
            if (System.Data.Entity.Database.Exists(Connection)) System.Data.Entity.Database.Delete(Connection);
            using (var context = new GrasslandDataContext()) context.Database.Initialize(false);
            using (var context = new EnterpriseContext())
                context.Database.ExecuteSqlCommand(((IObjectContextAdapter)context).ObjectContext.CreateDatabaseScript());
            // If the user cannot be created, building the fixture fails, and so does every test in
            // the collection.
            Assert.True(new GrasslandSecurityGuard().CreateUser(User, Password));

            var c = Container;
            c.RegisterType<IGrasslandDataContext, GrasslandDataContext>("Data");
            // The unnamed registration makes EnterpriseContext the default data context, beside
            // the named ones.
            c.RegisterType<IGrasslandDataContext, EnterpriseContext>();
            c.RegisterType<IGrasslandDataContext, EnterpriseContext>("GarbeZoData");
            c.RegisterInstance<IEventAggregator>(new EventAggregator());
            c.RegisterInstance<ILicenseManager>(new NoRecheck());
            c.RegisterInstance<IGrasslandAuthenticationManager>(new Tester());
            c.RegisterInstance<ILocalSettingsManager>(new Machine { CurrentDataFolder = Path.Combine(Path.GetTempPath(), "appserver-" + Guid.NewGuid().ToString("N")) });
            // IAuthorizationProvider always resolves to null.
            c.RegisterFactory<IAuthorizationProvider>(_ => null);
            c.RegisterType(typeof(IServiceBase<>), typeof(ServiceBase<>));
            c.RegisterType(typeof(ICollectionService<>), typeof(ServiceBase<>));
            c.RegisterType<IServiceBase<Product>, ProductService>();
            c.RegisterType<IServiceBase<ProductProcessDTO>, GarbeZo.Services.DTOServices.ProductProcessDTOService>();
            c.RegisterType<ICollectionService<StockDetailViewItem>, StockDetailViewItemService>();
            // The configuration manager reads its settings through a ServiceBase resolved after
            // the data contexts are registered. Inventory.QuantityStoring is set before the
            // manager is registered.
            var settings = new GrasslandConfigurationManager(c.Resolve<ServiceBase<ConfigurationSetting>>(), new ExceptionManager(), new Machine(), new NoRecheck());
            settings.Set<ERPConfiguration>().Configure(x => x.Inventory.QuantityStoring, StockQuantityStoring.Stock);
            c.RegisterInstance<IConfigurationManager>(settings);
            // The global service locator points at this container, for code that resolves through
            // ServiceLocator.Current.
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(() => new UnityServiceLocatorAdapter(c));

            var port = FreePort();
            var storage = new Storage();
            // The port is stored before the module is made, since the module is handed this
            // storage.
            storage.Configure("PortNumber", port);
            c.RegisterInstance<IRuntimeStorage>(storage);
            // WebModule serves only where an App folder sits beside its assembly.
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(typeof(WebModule).Assembly.Location), "App"));
            module = new WebModule { Container = c, RuntimeStorage = storage };
            module.Initialize();
            Client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/") };
            // Polls the port every 100 ms and fails after 300 tries, about 30 seconds.
            for (var tries = 0; !Listening(port); tries++)
            {
                Assert.True(tries < 300, "WebModule did not start listening");
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Posts the password grant as form fields and blocks for the reply. The reply comes back
        /// whatever its status, so tests can check a rejection.
        /// </summary>
        public HttpResponseMessage Token(string user, string password) =>
            Client.PostAsync("token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password",
                ["username"] = user,
                ["password"] = password,
            })).Result;

        /// <summary>
        /// Access token taken on the first signed-in request and reused for the life of the
        /// fixture.
        /// </summary>
        private string bearer;

        /// <summary>A GET with the user's bearer token (taken once), or with none.</summary>
        public HttpResponseMessage Get(string path, bool signedIn = true) => Send(new HttpRequestMessage(HttpMethod.Get, path), signedIn);

        /// <summary>A POST of the body as JSON, with the user's bearer token.</summary>
        public HttpResponseMessage Post(string path, object body) =>
            Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = new ObjectContent<object>(body, new JsonMediaTypeFormatter()) }, true);

        private HttpResponseMessage Send(HttpRequestMessage request, bool signedIn)
        {
            if (signedIn)
            {
                // Only the first signed-in call posts to the token endpoint; the token is read
                // from the access_token field of the JSON body.
                bearer = bearer ?? (string)JObject.Parse(Token(User, Password).Content.ReadAsStringAsync().Result)["access_token"];
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
            }
            return Client.SendAsync(request).Result;
        }

        public JToken Json(string path)
        {
            // A status other than 200 fails the assertion, with the response body as its message.
            var response = Get(path);
            var body = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.StatusCode == HttpStatusCode.OK, body);
            return JToken.Parse(body);
        }

        public void Dispose()
        {
            // The module is disposed first, then the client, and the database is deleted last.
            module.Dispose();
            Client.Dispose();
            System.Data.Entity.Database.Delete(Connection);
        }

        private static bool Listening(int port)
        {
            // The port counts as listening once a TCP connect succeeds; a refused connect throws
            // SocketException, which is read as "not yet".
            try
            {
                using (var client = new TcpClient()) client.Connect(IPAddress.Loopback, port);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the OS choose a free port, which is read and then released for WebModule
            // to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Mono's Membership and Roles read only a hosted web application's configuration: hand them
        /// this App.config's sections and keep ConfigurationManager on it.
        /// </summary>
        private static void MonoWebConfiguration()
        {
            // Reads and writes private static fields by reflection; each field lookup uses ?. so
            // that a missing field is skipped.
            const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
            var configurationSystem = typeof(ConfigurationManager).GetField("configSystem", hidden);
            // Saves the current configuration system so it can be put back at the end.
            var own = configurationSystem?.GetValue(null);
            var roles = ConfigurationManager.GetSection("system.web/roleManager");
            var section = (MembershipSection)ConfigurationManager.GetSection("system.web/membership");
            typeof(Roles).GetField("config", hidden)?.SetValue(null, roles);
            var providers = new MembershipProviderCollection();
            // Builds the provider objects from the membership section's entries; the default is
            // then picked from them by the name the section gives.
            ProvidersHelper.InstantiateProviders(section.Providers, providers, typeof(MembershipProvider));
            typeof(Membership).GetField("providers", hidden)?.SetValue(null, providers);
            typeof(Membership).GetField("provider", hidden)?.SetValue(null, providers[section.DefaultProvider]);
            // Restores the configuration system value read at the start.
            configurationSystem?.SetValue(null, own);
        }

        /// <summary>
        /// License manager whose members do nothing and return null.
        /// </summary>
        class NoRecheck : ILicenseManager
        {
            public bool Rechecking => false;
            public void Validate() { }
            public LicenseValidationResult CheckLicense(bool reload = false) => null;
            public string GetFeatures(string key) => null;
        }

        /// <summary>
        /// Authentication manager that always reports the user "tester".
        /// </summary>
        class Tester : IGrasslandAuthenticationManager
        {
            public string CurrentUser => "tester";
        }

        /// <summary>
        /// Runtime storage over a dictionary. A missing key, or a value of another type, gives
        /// default(T): reading "PortNumber" as a string gives null, since an int is stored.
        /// Configure overwrites any earlier value.
        /// </summary>
        class Storage : IRuntimeStorage
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();
            public T GetConfiguration<T>(string propertyName) => values.TryGetValue(propertyName, out var v) && v is T t ? t : default(T);
            public void Configure<T>(string configurationName, T value) => values[configurationName] = value;
            public void Remove(string configurationName) => values.Remove(configurationName);
        }

        /// <summary>
        /// Local settings held in plain properties: IsServer starts true, and Save and Reset do
        /// nothing.
        /// </summary>
        class Machine : ILocalSettingsManager
        {
            public double WinLeft { get; set; } public double WinTop { get; set; } public double WinHeight { get; set; }
            public double WinWidth { get; set; } public int WinState { get; set; } public bool KeepLogIn { get; set; }
            public string User { get; set; } public string Password { get; set; } public string ServerAddress { get; set; }
            public string Title { get; set; } public bool IsClient { get; set; } public bool IsServer { get; set; } = true;
            public bool IsHideWhenMinimized { get; set; } public bool IsStandalone { get; set; } public bool IsSingleUser { get; set; }
            public bool NoAuthentication { get; set; } public bool ShowOnlineResource { get; set; } public string DataDirectoryPath { get; set; }
            public string Email { get; set; } public string CompanyName { get; set; } public string ProductCode { get; set; }
            public DateTime StartDate { get; set; } public string CurrentDataFolder { get; set; }
            public void Save() { }
            public void Reset() { }
        }
    }

    /// <summary>
    /// Tests marked [Collection("AppServer")] share one AppServer, made before the first of them
    /// and disposed after the last.
    /// </summary>
    [CollectionDefinition("AppServer")]
    public class AppServerCollection : ICollectionFixture<AppServer> { }
}
