/*
 * Tests the shell's parts that need no window: the portable licence manager, the check of the
 * protected-configuration provider list, the bootstrapper's container and module catalog, the role
 * and settings editors, document number preview, and the user reset-password command. Private
 * members are reached through Call, which uses reflection and rethrows the invoked method's own
 * exception, so Assert.Throws sees the real exception type. Licence and settings tests each get a
 * new temp folder from Machine.InNewFolder. The catalog test writes into the shared Modules folder
 * under the test output and deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Business;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure.Interaction;
using GrasslandInfrastructure.Interaction;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Grassland.Tests
{
    /// <summary>
    /// The shell's jobs that run without a window. One class, so the tests that scan the program's
    /// folder and its Modules folder do not run side by side.
    /// </summary>
    public class ShellTests
    {
        /// <summary>
        /// The test output folder; it holds the Shipped configuration and receives the Modules
        /// folder.
        /// </summary>
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>Calls a private method of the target (a type, for a static one).</summary>
        private static object Call(object target, string method, params object[] arguments)
        {
            // A Type argument means a static method, so the invoke below passes null as the
            // instance.
            var type = target as Type ?? target.GetType();
            try
            {
                // Only non-public methods are searched, static or instance; a public or unknown
                // name makes GetMethod return null and the call fail with NullReferenceException.
                return type.GetMethod(method, BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target is Type ? null : target, arguments);
            }
            catch (TargetInvocationException e)
            {
                // Unwrapping lets tests assert on the exception that the private method threw
                // instead of the reflection wrapper; rethrowing it this way resets its stack
                // trace.
                throw e.InnerException;
            }
        }

        /// <summary>
        /// The same Machine goes to the constructor and to LocalSettings, so both refer to one
        /// object whose StartDate and Saved count the tests read.
        /// </summary>
        private static PortableLicenseManager Licences(Machine machine) => new PortableLicenseManager(machine) { LocalSettings = machine };

        [Fact]
        public void Licence_FirstRunStartsTheTrial_WhichEndsAfter30Days()
        {
            var machine = Machine.InNewFolder();
            // The new folder holds no licence file, so the first check starts the trial: it sets
            // StartDate to today, saves once and reports 30 days left.
            var first = Licences(machine).CheckLicense();
            Assert.True(first.Success && first.Trial);
            Assert.Equal("Expiring in 30 days.", first.Message);
            Assert.Equal(DateTime.Today, machine.StartDate);
            Assert.Equal(1, machine.Saved);

            // Backdating the start by exactly 30 days is expected to end the trial, so day 30
            // already counts as expired.
            machine.StartDate = DateTime.Today.AddDays(-30);
            // A new manager is built so that it reads the backdated StartDate afresh.
            var manager = Licences(machine);
            Assert.False(manager.CheckLicense().Success);
            Assert.Equal("Trial License is expired.", Assert.Throws<ApplicationException>(() => manager.Validate()).Message);
        }

        [Fact]
        public void Licence_AFileIsRefused_AlsoOnTheSecondCheck_AndGivesNoFeatures()
        {
            var machine = Machine.InNewFolder();
            // The file has customer and feature elements, but the test expects it refused on the
            // first and on a repeated check, and no feature value to be read from it.
            File.WriteAllText(Path.Combine(machine.CurrentDataFolder, "license.lic"),
                "<License><Customer><Company>Acme</Company></Customer><ProductFeatures><Feature name=\"Developer\">yes</Feature></ProductFeatures></License>");
            var manager = Licences(machine);

            Assert.Equal("License is invalid.", manager.CheckLicense().Message);
            Assert.False(manager.CheckLicense(false).Success);
            Assert.Null(manager.GetFeatures("Developer"));
        }

        [Fact]
        public void TamperCheck_AcceptsTheShippedConfiguration_AndRefusesAnotherFirstProvider()
        {
            var shipped = Path.Combine(Folder, "Shipped", "Grassland.exe.config");
            // Each check opens the given file as an exe configuration and passes it to the
            // bootstrapper's private static check, which is expected to throw ApplicationException
            // when the provider list differs from the shipped one.
            Action<string> check = file => Call(typeof(GrasslandBootstrapper), "CheckProtectedConfigurationProvider",
                ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None));
            check(shipped);

            // Written to the temp folder, so the shipped file beside the tests stays unchanged.
            var tampered = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            // Inserting a provider right after <clear /> makes it the first one listed, which the
            // check must refuse.
            File.WriteAllText(tampered, File.ReadAllText(shipped).Replace("<clear />",
                "<clear /><add name=\"Other\" type=\"System.Configuration.RsaProtectedConfigurationProvider, System.Configuration\" />"));
            Assert.Equal("Configuration file is tampered.", Assert.Throws<ApplicationException>(() => check(tampered)).Message);
        }

        [Fact]
        public void Bootstrapper_ConfiguresTheServicesTheShellResolves_AndCatalogsEveryModuleInModules()
        {
            var modules = Path.Combine(Folder, "Modules");
            Directory.CreateDirectory(modules);
            // A copy of this test assembly, which contains ShelfModule, is placed in Modules under
            // another name to serve as a module DLL.
            File.Copy(typeof(ShelfModule).Assembly.Location, Path.Combine(modules, "Shelf.dll"), true);
            try
            {
                // DataDirectory is set before Configure, so any path that uses |DataDirectory|
                // resolves to a fresh empty folder.
                AppDomain.CurrentDomain.SetData("DataDirectory", Machine.InNewFolder().CurrentDataFolder);
                var bootstrapper = new ShellBootstrapper();
                bootstrapper.Configure();
                var container = bootstrapper.Container;

                Assert.IsType<GrasslandLocalSettingsManager>(container.Resolve<ILocalSettingsManager>());
                var guard = container.Resolve<IGrasslandSecurityGuard>();
                Assert.IsType<Grassland.Security.GrasslandSecurityGuard>(guard);
                // A single guard object is registered for both interfaces, so resolving either
                // returns the same instance.
                Assert.Same(guard, container.Resolve<IGrasslandAuthenticationManager>());
                Assert.IsType<PortableLicenseManager>(container.Resolve<ILicenseManager>());
                Assert.IsType<GrasslandConfigurationManager>(container.Resolve<IConfigurationManager>());
                Assert.IsType<Grassland.Services.ServiceBase<Role>>(container.Resolve<IServiceBase<Role>>());
                Assert.IsType<GrasslandDataContext>(container.Resolve<IGrasslandDataContext>("Data"));
                Assert.IsType<GrasslandDocumentViewManager>(container.Resolve<IDocumentViewManager>());
                Assert.IsType<GrasslandRegionNavigationContentLoader>(container.Resolve<IRegionNavigationContentLoader>());
                // The bootstrapper also points the common service locator at this container, so
                // both return the same event aggregator.
                Assert.Same(container.Resolve<IEventAggregator>(), CommonServiceLocator.ServiceLocator.Current.GetInstance<IEventAggregator>());

                // The catalog is filled by Initialize; the expected order puts CoreModule before
                // the module found in Modules.
                bootstrapper.Catalog.Initialize();
                Assert.Equal(new[] { nameof(CoreModule), nameof(ShelfModule) }, bootstrapper.Catalog.Modules.Select(x => x.ModuleName));
            }
            finally
            {
                // Removed even when an assertion fails, because the folder sits in the shared test
                // output.
                Directory.Delete(modules, true);
            }
        }

        [Fact]
        public void RoleEditor_BuildsItsRuleTreeFromAuthorizationRulesTypes_WithTheStoredRights()
        {
            var editor = new RoleEditVM { InteractionService = new GrasslandInteractionService { EventAggregator = new EventAggregator() } };
            // Only User.View is stored, as true; every other right is absent.
            editor.Model = new Role { Authorization = new RoleAuthorization { Rights = new Dictionary<string, bool> { { "GrasslandAuthorizationRules.User.View", true } } } };

            var user = editor.Items.Single(x => x.Path == "GrasslandAuthorizationRules.User");
            // The last segment of each child path is the rule name, and the test fixes their
            // order.
            Assert.Equal(new[] { "View", "Create", "ChangeRole", "ResetPassword", "LockUnlockUser" }, user.Children.Select(x => x.Path.Split('.').Last()));
            Assert.True(user.Children[0].Allow);
            Assert.False(user.Children[1].Allow);
            // The parent's Allow is null when its children disagree: here one is true and four are
            // false.
            Assert.Null(user.Allow);
            // Configuration is a bool at the top level, so it is a rule itself rather than a
            // branch.
            Assert.True(editor.Items.Single(x => x.Path == "GrasslandAuthorizationRules.Configuration").IsRule);
            // The fixture's ShelfRules appears too, so the tree takes in [AuthorizationRules]
            // types outside the shell's own rule class.
            Assert.Equal(2, editor.Items.Single(x => x.Path == "ShelfRules.Shelf").Children.Count);
        }

        [Fact]
        public void Settings_BuildItsTree_AndExportAndImportAGset()
        {
            var machine = Machine.InNewFolder();
            // Each call builds a fresh store and view model on the same machine, so a second
            // editor starts without the first one's edits but shares its data folder.
            Func<GrasslandConfigurationsVM> open = () =>
            {
                var store = new SettingStore();
                var vm = new GrasslandConfigurationsVM
                {
                    ConfigurationSettings = store,
                    LocalSettingsManager = machine,
                    ConfigurationManager = new GrasslandConfigurationManager(store, new ExceptionManager(), machine, Licences(machine))
                };
                // The tree is read only after OnNavigatedTo, which the test calls with no
                // navigation context.
                vm.OnNavigatedTo(null);
                return vm;
            };
            var first = open();
            var shelf = first.Items.Single(x => x.Path == "ShelfSettings").Children;
            Assert.Equal(new[] { "ShelfSettings.PageSize", "ShelfSettings.Title", "ShelfSettings.Mail" }, shelf.Select(x => x.Path));
            // With nothing stored, the field shows the [DefaultConfiguration] value "25" as the
            // int 25.
            Assert.Equal(25, shelf[0].Field);
            Assert.Equal("ShelfSettings.Mail.Port", shelf[2].Children.Single().Path);
            shelf[0].Field = 40;

            var file = Path.Combine(machine.CurrentDataFolder, "GrSet.gset");
            // The test expects the changed PageSize in the export and no Mail.Port entry.
            Call(first, "exportTo", file);
            Assert.Contains("ShelfSettings.PageSize", File.ReadAllText(file));
            Assert.DoesNotContain("Mail.Port", File.ReadAllText(file));

            var second = open();
            var copy = second.Items.Single(x => x.Path == "ShelfSettings").Children;
            // A fresh editor is back at the default, so the 40 seen after import can only come
            // from the file.
            Assert.Equal(25, copy[0].Field);
            Call(second, "importFrom", file);
            Assert.Equal(40, copy[0].Field);
        }

        [Fact]
        public void Settings_ImportSetsAStringSettingThatHasNoValueYet()
        {
            var machine = Machine.InNewFolder();
            var store = new SettingStore();
            var settings = new GrasslandConfigurationsVM
            {
                ConfigurationSettings = store,
                LocalSettingsManager = machine,
                ConfigurationManager = new GrasslandConfigurationManager(store, new ExceptionManager(), machine, Licences(machine))
            };
            settings.OnNavigatedTo(null);
            var file = Path.Combine(machine.CurrentDataFolder, "GrSet.gset");
            // The import file is a JSON array of Name and Value pairs; Title has neither a stored
            // value nor a default, and the import must still set it.
            File.WriteAllText(file, "[{\"Name\":\"ShelfSettings.Title\",\"Value\":\"Main shelf\"}]");

            Call(settings, "importFrom", file);

            // Children[1] is Title, following the order PageSize, Title, Mail.
            Assert.Equal("Main shelf", settings.Items.Single(x => x.Path == "ShelfSettings").Children[1].Field);
        }

        [Fact]
        public void DocumentNumbering_GivesTheNextNumber_AndRefusesABadFormat()
        {
            var events = new EventAggregator();
            var toasts = new List<Notification>();
            // Toasts raised through the event aggregator are collected, so the format error can be
            // read back.
            events.GetEvent<ShowNotificationEvent>().Subscribe(toasts.Add);
            var settings = new DocumentSettingEditViewModel
            {
                InteractionService = new GrasslandInteractionService { EventAggregator = events },
                Model = new DocumentControl { Serial = 41, DocumentIdFormat = "D-{0:000}", RevisionFormat = "-R{0}" }
            };

            // Preview formats Serial + 1: 42 with "D-{0:000}" gives "D-042", and the second sample
            // appends revision 1 through "-R{0}".
            settings.PreviewCommand.Execute(null);
            Assert.Equal("D-042", settings.SampleDocumentID);
            Assert.Equal("D-042-R1", settings.SampleDocumentID2);

            // The unclosed brace makes string.Format throw FormatException; the preview reports it
            // as exactly one toast, and Execute does not throw.
            settings.Model.DocumentIdFormat = "D-{0";
            settings.PreviewCommand.Execute(null);
            Assert.Equal("The Format entered is incorrect.", ((ToastNotification)toasts.Single()).Message);
        }

        [Fact]
        public void UserAction_ResetPasswordCommand_FollowsCanResetPassword_AndResetsThePassword()
        {
            var guard = new Guard();
            var action = new UserActionVM
            {
                SecurityGuard = guard,
                InteractionService = new GrasslandInteractionService { EventAggregator = new EventAggregator() },
                Model = new User { Username = "ann" }
            };
            // Fetched by name through reflection and used only through ICommand.
            var command = (ICommand)action.GetType().GetProperty("ResetPasswordCommand").GetValue(action);

            // Until the ResetPassword rule is granted, CanExecute is false.
            Assert.False(command.CanExecute(null));
            guard.Granted.Add("GrasslandAuthorizationRules.User.ResetPassword");
            Assert.True(command.CanExecute(null));
            command.Execute(null);
            // Execute passes the model's username to the guard exactly once.
            Assert.Equal(new[] { "ann" }, guard.Resets);
        }
    }
}
