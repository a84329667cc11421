/*
 * Drives the screens' view models: each test builds a container with Server.Shell, adds its
 * gateways, resolves a view model and calls OnNavigatedTo with a relative URI whose query carries
 * the gateway id, then reads the result from the database, a region's views or the view model's
 * own collections. The to helper makes those navigation contexts without a navigation service. The
 * explorer-menu test also hosts the standard service over net.tcp on a task of its own and
 * installs a synchronization context that runs posted work on the spot, so everything a command
 * starts has finished before its assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using FileOrganizer.Applications;
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Grassland.Foundation;
using Grassland.Host;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace FileOrganizer.Tests
{
    /// <summary>
    /// The screens' view models on a server install (Server.Shell: FileOrganizerModule started), navigated
    /// as the shell navigates them.
    /// </summary>
    [Collection("Database")]
    public class ScreenTests
    {
        /// <summary>
        /// The navigation service is left null and only the URI matters;
        /// to("TransferQuestionV?id=5&amp;files=report.pdf") carries the parameters id "5" and
        /// files "report.pdf".
        /// </summary>
        private static NavigationContext to(string view) => new NavigationContext(null, new Uri(view, UriKind.Relative));

        [Fact]
        public void TheModulePutsItsMenusIntoTheShellsSideBar()
        {
            var container = Server.Shell(new Server.Settings(), Server.NewFolder());

            // A bare region under the name the shell gives its side bar, so it picks up what the
            // module registers for that name.
            var sideBar = new Region { Name = "OutlookMenuRegion" };
            // The behavior adds each view registered for the region's name; with ViewTypes each
            // view is its Type, so the region holds Type objects.
            new AutoPopulateRegionBehavior(container.Resolve<IRegionViewRegistry>()) { Region = sideBar }.Attach();

            // The expected order is the order in which the module registers its menus.
            Assert.Equal(new[] { typeof(GatewayMenuV), typeof(ExplorerMenuV), typeof(SetupMenuV), typeof(AuditLogMenuV), typeof(UserGroupMenuV) }, sideBar.Views);
        }

        [Fact]
        public void ARenamedGatewayKeepsItsAccessCodePrivacyAndUploads()
        {
            var container = Server.Shell(new Server.Settings(), Server.NewFolder());
            // A private gateway with an access code and uploads on, so renaming it must keep all
            // three.
            var gateway = Server.AddGateway("Coded", Server.NewFolder(), privateAccess: true, accessCode: "code-7", with: x => x.EnableUpload = true);
            var settings = container.Resolve<FileOrganizerSettingsVM>();

            // Navigating with the id loads that gateway into the view model's Configuration.
            settings.OnNavigatedTo(to("FileOrganizerSettingsV?id=" + gateway.Id));
            settings.Configuration.Name = "Renamed";
            settings.AcceptCommand.Execute(null);

            using (var context = new FileOrganizerContext())
            {
                // A fresh context reads the row as stored, not the view model's copy.
                var saved = context.FileOrganizerConfigurations.Find(gateway.Id);
                // EnableAccessCode is true because AddGateway turns it on whenever a code is
                // given.
                Assert.Equal(("Renamed", "code-7", true, true, true), (saved.Name, saved.AccessCode, saved.EnableAccessCode, saved.PrivateAccess, saved.EnableUpload));
            }
        }

        private static TransferQuestionVM question(IUnityContainer container, FileOrganizerConfiguration gateway)
        {
            var vm = container.Resolve<TransferQuestionVM>();
            // The query gives the gateway's id and one file to transfer, report.pdf.
            vm.OnNavigatedTo(to("TransferQuestionV?id=" + gateway.Id + "&files=report.pdf"));
            return vm;
        }

        [Fact]
        public void TheTransferQuestionPreviewsAFileRuleWithoutAFileName()
        {
            var container = Server.Shell(new Server.Settings(), Server.NewFolder());
            // The rules chain a year folder, then a file rule.
            var gateway = Server.AddGateway("ByLetter", Server.NewFolder(), with: x => x.FileOrganizerGroupUnit = Server.Rules(
                new FileOrganizerGroupUnit { GroupBy = GroupBy.UserTime, Format = "yyyy" }, new FileOrganizerGroupUnit { GroupBy = GroupBy.File }));

            var vm = question(container, gateway);
            // The test expects setting the date to rebuild the previewed folders.
            vm.UserDateTime = new DateTime(2024, 3, 15);

            // 15 March 2024 under "yyyy" gives "2024"; the file rule has no name to show, so its
            // folder name is null.
            Assert.Equal(new[] { "2024", null }, vm.Folders.Select(x => x.FolderName));
        }

        [Fact]
        public void TheTransferQuestionSuggestsReferencesFromTheFolderOfItsTime()
        {
            var container = Server.Shell(new Server.Settings(), Server.NewFolder());
            var folder = Server.NewFolder();
            // Four client folders under the "03" month folder, plus nothing under other months.
            foreach (var client in new[] { "ACME", "Acme-Asia", "Cactus", "Zeta" }) Directory.CreateDirectory(Path.Combine(folder, "03", client));
            var gateway = Server.AddGateway("ByMonth", folder, with: x => x.FileOrganizerGroupUnit = Server.Rules(
                new FileOrganizerGroupUnit { GroupBy = GroupBy.UserTime, Format = "MM" }, new FileOrganizerGroupUnit { GroupBy = GroupBy.Reference, ReferenceName = "Client" }));

            var vm = question(container, gateway);
            // March formats as "03" under "MM", the folder whose subfolders become suggestions.
            vm.UserDateTime = new DateTime(2024, 3, 15);
            // One reference rule gives exactly one reference entry.
            var search = vm.References.Single().ReferenceSuggestionSearch;
            search.QueryCommand.Execute("ac");

            // "ac" matches anywhere in the name and in any case: "ACME", "Acme-Asia" and "Cactus"
            // match, "Zeta" does not.
            Assert.Equal(new[] { "ACME", "Acme-Asia", "Cactus" }, search.QueryCollection.Select(x => x.Name));
        }

        /// <summary>Runs what is posted at once, on the caller's thread, as the window's dispatcher would.</summary>
        private class AtOnce : SynchronizationContext
        {
            /// <summary>
            /// Runs the callback synchronously, so work a view model posts to the UI context is
            /// done before the call that posted it returns.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                try { d(state); }
                // The side bar's list view is refreshed last, through WPF's CollectionViewSource: Mono has
                // no WPF, and its shadow (WpfShadow) no members.
                catch (MissingMethodException) { }
            }
        }

        [Fact]
        public void TheExplorerMenuOpensARemoteGatewayOnItsServer()
        {
            // On a thread of its own, which ends with the test: under Mono a net.tcp host or channel leaves
            // a transaction open on the thread that opens it.
            Task.Factory.StartNew(() =>
            {
                var container = Server.Shell(new Server.Settings(), Server.NewFolder());
                var gateway = Server.AddGateway("Abroad", Server.NewFolder());
                // The address has no scheme, since the same text serves as the server address and
                // the proxy's address as well as the endpoint's.
                var address = "127.0.0.1:" + Server.FreePort();
                // The remote service resolves its instances from this container, so the gateway
                // added above is the one it serves.
                var remote = new UnityServiceHost(typeof(GrasslandStandardService)) { Container = container };
                remote.AddServiceEndpoint(typeof(IGrasslandCenter), new NetTcpBinding(SecurityMode.None), "net.tcp://" + address + "/GrasslandCenter");
                remote.Open();
                try
                {
                    // This client's server is the remote gateway's server too; its proxy is kept by the server
                    // connection's name, as FileOrganizerModule keeps it.
                    container.Resolve<ILocalSettingsManager>().ServerAddress = address;
                    // "Office" must match the ServerName of the published gateway, which is how
                    // the menu finds the proxy to ask.
                    container.Resolve<IRuntimeStorage>().Configure("Proxies", new Dictionary<string, RemoteServerProxy> { ["Office"] = new RemoteServerProxy(address) { Container = container } });
                    // The shell's main region, which navigation here expects to exist.
                    container.Resolve<IRegionManager>().Regions.Add(new Region { Name = GrasslandNavigationService.MainRegion });
                    // The explore view (WPF), which the shell's navigation loader pairs with ExplorerVM, stands as that view model.
                    container.RegisterType<object, ExplorerVM>("ExplorerV");
                    // The context is set on this task's thread only; LongRunning gives the task a
                    // dedicated thread under the default scheduler, so no pool thread keeps it.
                    SynchronizationContext.SetSynchronizationContext(new AtOnce());
                    var menu = container.Resolve<ExplorerMenuVM>();

                    // Publishing the server's gateways puts "Abroad" into the menu's items.
                    container.Resolve<IEventAggregator>().GetEvent<ServerGatewayAddedEvent>().Publish(new List<ConfigurationDTO>
                    {
                        new ConfigurationDTO { Id = gateway.Id, Name = "Abroad", ReadAccess = true, ServerName = "Office" },
                    });
                    // Selecting the item navigates the work pane to the explorer for that gateway.
                    menu.SelectMenuCommand.Execute(menu.Items.Single(x => x.DisplayName == "Abroad"));

                    // The explorer lands in the work pane's own region manager, not the default
                    // one; Single() also fails if more or fewer views are there.
                    var explorer = (ExplorerVM)container.Resolve<IRegionManager>("DataActionManager").Regions[GrasslandNavigationService.ActionRegion].Views.Single();
                    // The null-conditional turns an unloaded model into a failed assertion rather
                    // than an exception.
                    Assert.Equal("Abroad", explorer.Model?.Name);
                }
                finally
                {
                    remote.Close();
                }
            }, TaskCreationOptions.LongRunning).GetAwaiter().GetResult();
        }
    }
}
