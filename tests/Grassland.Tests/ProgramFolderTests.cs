using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FileOrganizer.Domains;
using Grassland.Business.FNB.Domains;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Modularity;
using Xunit;

namespace Grassland.Tests
{
    /// <summary>
    /// The shell's container in the folder the build deploys the program to (the shell's output with
    /// its Modules), with the program's own configuration, on an empty database of its own.
    /// </summary>
    public class ProgramFolderTests
    {
        /// <summary>The shell's output of this build's configuration (tests/Grassland.Tests/bin/{configuration}/net48).</summary>
        private static readonly string Program = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..",
            "007_Grassland", "bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\')).Parent.Name, "net48"));

        [Fact]
        public void Shell_OnAnEmptyDatabase_ResolvesAndRunsTheDataServicesOfItsModules()
        {
            // The shipped configuration, on a database of the test's own.
            var database = "grassland_program_" + Guid.NewGuid().ToString("N");
            var config = Path.Combine(Path.GetTempPath(), database + ".config");
            File.WriteAllText(config, File.ReadAllText(Path.Combine(Program, "Grassland.exe.config")).Replace("Database=grassland;", "Database=" + database + ";"));
            // The test assembly runs from a folder of its own, so all else loads from the program's.
            var tests = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), database)).FullName;
            File.Copy(typeof(ProgramRun).Assembly.Location, Path.Combine(tests, "Grassland.Tests.dll"));
            var domain = AppDomain.CreateDomain(database, null, new AppDomainSetup { ApplicationBase = Program, ConfigurationFile = config });
            var run = (ProgramRun)domain.CreateInstanceFromAndUnwrap(Path.Combine(tests, "Grassland.Tests.dll"), typeof(ProgramRun).FullName);
            try
            {
                var seen = run.Start(Machine.InNewFolder().CurrentDataFolder);
                Assert.True(File.Exists(Path.Combine(Program, "GrasslandUpdater.exe")));
                Assert.Equal(new[] { Program.TrimEnd('/', '\\') }, seen["web hosts' folder"].Split('\n').Distinct());
                Assert.Equal("", seen["modules failed"]);

                seen = run.UseServices();
                Assert.Equal("GrasslandConfigurationManager True", seen["configuration"]);
                Assert.Equal("Managers", seen["roles"]);
                Assert.Equal("StockReceiveService Processed", seen["stock receive"]);
                Assert.Equal("PO 00001", seen["purchase order"]);
                Assert.Equal("BillOfMaterialService BOM-1", seen["bill of materials"]);
                Assert.Equal("Ann, Vendor Co, Hall, Main office", seen["each context"]);
                Assert.Equal("SupportViewModel EmailGrasslandService", seen["support"]);
            }
            finally
            {
                run.DropDatabase();
            }
        }
    }

    /// <summary>The program's side of the test, run in its folder (an AppDomain of its own).</summary>
    public class ProgramRun : MarshalByRefObject
    {
        /// <summary>The UI thread's context, whose posted work the test leaves unrun (no window is shown).</summary>
        private class NoDispatcher : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { }
        }

        private IUnityContainer container;

        /// <summary>Builds the container as the bootstrapper does and runs the modules.</summary>
        public Dictionary<string, string> Start(string dataFolder)
        {
            var seen = new Dictionary<string, string>();
            FileOrganizer.Tests.WpfShadow.Install();
            AppDomain.CurrentDomain.SetData("DataDirectory", dataFolder);
            SynchronizationContext.SetSynchronizationContext(new NoDispatcher());
            var bootstrapper = new ShellBootstrapper();
            bootstrapper.Configure();
            container = bootstrapper.Container;

            bootstrapper.Catalog.Initialize();
            var initializer = container.Resolve<IModuleInitializer>();
            var failed = new List<string>();
            foreach (var module in bootstrapper.Catalog.Modules)
            {
                switch (module.ModuleName)
                {
                    // Modules whose Initialize names WPF views, which do not load under Mono; their
                    // data-context lines are repeated here.
                    case "GarbeZoModule":
                        // 021_GarbeZoApplications/src/GarbeZoModule.cs:32
                        container.RegisterType<IGrasslandDataContext, EnterpriseContext>("GarbeZoData");
                        break;
                    case "FNBModule":
                        // 010_Grassland/src/Grassland/Business/FNB/FNBModule.cs:26
                        container.RegisterType<IGrasslandDataContext, FNBContext>("FNBData");
                        break;
                    case "ObsaLinModule":
                        // 034_ObsaLinApplications/src/ObsaLinModule.cs:43
                        container.RegisterType<IGrasslandDataContext, CRMContext>("ObsaLinData");
                        break;
                    case "CoreModule":
                    case "FileOrganizerModule":
                    case "MYGSTModule":
                    case "MRPModule":
                        break;
                    case "WebModule" when module.ModuleType.StartsWith("FileOrganizer."):
                        break;
                    default:
                        try { initializer.Initialize(module); }
                        catch (Exception e) { failed.Add(module.ModuleName + ": " + e.InnerException); }
                        break;
                }
            }
            seen["modules failed"] = string.Join("\n", failed);
            // The web hosts look for App beside their assembly; their StartUp serves .\App beside the program.
            seen["web hosts' folder"] = string.Join("\n", bootstrapper.Catalog.Modules.Where(x => x.ModuleName == "WebModule")
                .Select(x => Path.GetDirectoryName(Type.GetType(x.ModuleType).Assembly.Location)));
            return seen;
        }

        /// <summary>Runs the services the screens call, on the empty database.</summary>
        public Dictionary<string, string> UseServices()
        {
            try
            {
                return useServices();
            }
            catch (Exception e)
            {
                // Unity's exceptions do not cross AppDomains.
                throw new InvalidOperationException(e.ToString());
            }
        }

        private Dictionary<string, string> useServices()
        {
            var seen = new Dictionary<string, string>();
            // The CRM context first: its first use builds the whole enterprise schema.
            seen["each context"] = string.Join(", ",
                RoundTrip(new Customer { Name = "Ann" }).Name,
                RoundTrip(new Vendor { Name = "Vendor Co" }).Name,
                RoundTrip(new Layout { ImageType = "Hall" }).ImageType,
                RoundTrip(new ServerConnection { ServerName = "Main office" }).ServerName);

            var configuration = container.Resolve<IConfigurationManager>();
            configuration.Set<GrasslandConfiguration>().Configure(x => x.DataPreparation, true);
            configuration.Save();
            seen["configuration"] = configuration.GetType().Name + " "
                + container.Resolve<Grassland.Business.GrasslandConfigurationManager>().Set<GrasslandConfiguration>().Get(x => x.DataPreparation);

            container.Resolve<IServiceBase<Role>>().Submit(new Role { Name = "Managers", Application = new Application { Name = "Grassland" } });
            seen["roles"] = string.Join(", ", container.Resolve<RoleCollectionViewModel>().Items.Select(x => x.Name));

            var receives = container.Resolve<IServiceBase<StockReceive>>();
            var receive = receives.Submit(new StockReceive { Status = StockReceiveStatus.Processed });
            seen["stock receive"] = receives.GetType().Name + " " + receives.GetItemById(receive.Id).Status;

            // Numbered by the control ERPDataPreparationModule gives purchase orders.
            var orders = container.Resolve<IServiceBase<PurchaseOrder>>();
            seen["purchase order"] = orders.GetItemById(orders.Submit(new PurchaseOrder()).Id).Document.DocumentId;

            var boms = container.Resolve<IServiceBase<BillOfMaterial>>();
            var bom = boms.Submit(new BillOfMaterial { ReferenceID = "BOM-1" });
            seen["bill of materials"] = boms.GetType().Name + " " + boms.GetItemById(bom.Id).ReferenceID;

            seen["support"] = container.Resolve<SupportViewModel>().GetType().Name + " "
                + container.Resolve<Grassland.Services.GrasslandSupportService>().EmailGrasslandService.GetType().Name;
            return seen;
        }

        /// <summary>Saves the item through its service and reads it back.</summary>
        private T RoundTrip<T>(T item) where T : GrasslandEntity, IId, new()
        {
            var service = container.Resolve<IServiceBase<T>>();
            return service.GetItemById(service.Submit(item).Id);
        }

        public void DropDatabase()
        {
            if (System.Data.Entity.Database.Exists("name=GrasslandConnection")) System.Data.Entity.Database.Delete("name=GrasslandConnection");
        }
    }
}
