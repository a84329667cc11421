/*
 * Runs ServiceBase and GrasslandConfigurationManager against the shared test database through a
 * Unity container. The container holds small local implementations of the license, authentication
 * and local-settings interfaces. It maps IGrasslandDataContext under the name "Data" and supplies
 * a fixed license manager and current user, and ServiceBase<T> is resolved from it. The first test
 * walks one role service through submit, get with includes, paged queries, update and soft delete,
 * then checks that configuration settings are deleted outright. The second test saves settings
 * through the settings service and reads them back in a new manager.
 */
using System;
using System.Configuration;
using System.Linq;
using Grassland.Business;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Xunit;

namespace Grassland.Database.Tests
{
    [Collection("Database")]
    public class ServiceTests
    {
        /// <summary>
        /// The license manager never rechecks, Validate does nothing, and both queries return null.
        /// </summary>
        class NoRecheck : ILicenseManager
        {
            public bool Rechecking => false;
            public void Validate() { }
            public LicenseValidationResult CheckLicense(bool reload = false) => null;
            public string GetFeatures(string key) => null;
        }

        class Guard : IGrasslandAuthenticationManager
        {
            /// <summary>
            /// Every service call runs as "tester", which the audit assertion on CreatedBy checks.
            /// </summary>
            public string CurrentUser => "tester";
        }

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
            /// <summary>
            /// Save and Reset do nothing, so machine settings set during a test are never written
            /// anywhere.
            /// </summary>
            public void Save() { }
            public void Reset() { }
        }

        class Settings : GrasslandConfigurationManager
        {
            /// <summary>
            /// Only the settings service is passed in; the exception manager, machine settings and
            /// license manager are new instances.
            /// </summary>
            public Settings(IServiceBase<ConfigurationSetting> store) : base(store, new ExceptionManager(), new Machine(), new NoRecheck()) { }

            /// <summary>
            /// PageSize reads 20 from DefaultValue until a stored value exists.
            /// </summary>
            [ConfigurationProperty("PageSize", DefaultValue = 20)]
            public int PageSize { get; set; }
        }

        static IUnityContainer Container()
        {
            var container = new UnityContainer();
            // The data context is registered under the name "Data" and transient, so each resolve
            // creates a new context.
            container.RegisterType<IGrasslandDataContext, GrasslandDataContext>("Data");
            container.RegisterInstance<ILicenseManager>(new NoRecheck());
            container.RegisterInstance<IGrasslandAuthenticationManager>(new Guard());
            return container;
        }

        [Fact]
        public void ServiceBase_SubmitsGetsQueriesUpdatesAndDeletesOnTheDatabase()
        {
            int applicationId;
            using (var context = new SecurityContext())
            {
                var application = new Application { Name = "Service" };
                context.Applications.Add(application);
                context.SaveChanges();
                applicationId = application.Id;
            }
            var container = Container();
            var roles = container.Resolve<ServiceBase<Role>>();

            // The new user is submitted with the role, so GetItemById with "Users" later finds it.
            var first = roles.Submit(new Role { Name = "Svc A", ApplicationId = applicationId, Users = { new User { Username = "line", ApplicationId = applicationId } } });
            roles.Submit(new Role { Name = "Svc B", ApplicationId = applicationId });
            roles.Submit(new Role { Name = "Svc C", ApplicationId = applicationId });
            Assert.True(first.Id > 0);

            // The second argument names the navigation properties to load with the role.
            var byId = roles.GetItemById(first.Id, "Users");
            Assert.Equal("tester", byId.Audit.CreatedBy);
            Assert.Equal("line", Assert.Single(byId.Users).Username);

            // Searches Name for "Svc", sorts descending, two per page. Page 0 holds C and B, and
            // CurrentPage 1 holds A alone with its one user.
            var query = new QueryModel { Type = "Name", SearchText = "Svc", Sort = "Name", SortDirection = QuerySortDirection.Descending, PageSize = 2, Includes = new[] { "Users" } };
            var page = roles.Query(query);
            Assert.Equal(3, page.TotalItems);
            Assert.Equal(new[] { "Svc C", "Svc B" }, page.List.Select(r => r.Name));
            query.CurrentPage = 1;
            Assert.Single(Assert.Single(roles.Query(query).List).Users);

            byId.Name = "Svc A2";
            // Resubmitting the loaded role updates it in place instead of adding a new one.
            roles.Submit(byId);
            Assert.Equal("Svc A2", roles.GetItemById(first.Id).Name);

            // Role deletion is soft: the total drops from 3 to 2, yet GetItemById still returns
            // the role with Audit.Deleted set.
            roles.Delete(byId);
            Assert.Equal(2, roles.Query(query).TotalItems);
            Assert.True(roles.GetItemById(first.Id).Audit.Deleted);

            var settings = container.Resolve<ServiceBase<ConfigurationSetting>>();
            var setting = settings.Submit(new ConfigurationSetting { Name = "Theme", Value = "Dark" });
            // A deleted configuration setting is removed outright, so GetItemById returns null.
            settings.Delete(setting);
            Assert.Null(settings.GetItemById(setting.Id));
        }
    
        [Fact]
        public void ConfigurationManager_SettingsRoundTripThroughTheSettingsService()
        {
            var store = Container().Resolve<ServiceBase<ConfigurationSetting>>();
            var settings = new Settings(store);
            Assert.Equal(20, settings.PageSize);

            settings.PageSize = 50;
            // Configure adds a key with no declared property. Save writes it together with
            // PageSize.
            settings.Configure("Greeting", "Shop's \"front\"", false);
            settings.Save();

            // A new manager over the same service reads the values back from the database, not
            // from the first manager.
            var reloaded = new Settings(store);
            Assert.Equal(50, reloaded.PageSize);
            Assert.Equal("Shop's \"front\"", reloaded.Get<string>("Greeting"));
        }
    }
}
