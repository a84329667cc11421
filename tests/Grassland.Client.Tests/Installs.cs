using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Modularity;

namespace Grassland.Client.Tests
{
    /// <summary>
    /// One install of the program: a copy of the shell's build folder (Grassland.exe, its Modules) with
    /// the shipped Grassland.exe.config plus the local settings README's start notes give that kind of
    /// install (on a server also the App folder they make beside the program), on a database of the
    /// tests, run in an application domain of its own; the bootstrapper sets up its container, then every
    /// module of its catalog is initialized, in the catalog's order, but those README names as not
    /// initializing under Mono.
    /// Its domain gets FileOrganizer.Tests' shadows of the WPF types (Entity Framework lists every type of
    /// FileOrganizer.dll, which holds its data context and its views; the modules name their views). A
    /// server starts Grassland.exe, so that it is the domain's entry assembly, whose configuration Mono's
    /// System.Web reads (the window itself cannot be made under Mono).
    /// </summary>
    public sealed class Install : IDisposable
    {
        public const string Database = "grassland_install_tests";

        /// <summary>The modules README names as not initializing under Mono (they build the window's views or regions).</summary>
        private static readonly string[] notUnderMono = { "Grassland.CoreModule", "FileOrganizer.WebModule", "Grassland.Business.MY.POSModule" };

        public static readonly string ShellFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "../../../../../007_Grassland/bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name, "net48"));

        public readonly string Folder;
        private readonly AppDomain domain;
        private readonly Program program;

        /// <param name="settings">The local settings, as name=value pairs.</param>
        public Install(string name, string[] settings, bool server)
        {
            Folder = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            foreach (var file in Directory.GetFiles(ShellFolder, "*", SearchOption.AllDirectories).Where(x => !x.EndsWith(".log")))
            {
                var copy = Path.Combine(Folder, file.Substring(ShellFolder.Length).TrimStart(Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            var configuration = Path.Combine(Folder, "Grassland.exe.config");
            File.WriteAllText(configuration, File.ReadAllText(configuration)
                .Replace("Database=grassland;", "Database=" + Database + ";")
                .Replace("</configuration>", "<userSettings><ObsaLin.Properties.Settings>"
                    + string.Concat(settings.Select(x => x.Split('=')).Select(x => "<setting name=\"" + x[0] + "\" serializeAs=\"String\"><value>" + x[1] + "</value></setting>"))
                    + "</ObsaLin.Properties.Settings></userSettings></configuration>"));

            if (server)
                Directory.CreateDirectory(Path.Combine(Folder, "App"));
            domain = AppDomain.CreateDomain(name, null, new AppDomainSetup { ApplicationBase = Folder, ConfigurationFile = configuration });
            // The tests' assembly (the jobs come from it) joins the folder, so the program's assemblies answer its references.
            File.Copy(typeof(Program).Assembly.Location, Path.Combine(Folder, Path.GetFileName(typeof(Program).Assembly.Location)));
            program = (Program)domain.CreateInstanceAndUnwrap(typeof(Program).Assembly.FullName, typeof(Program).FullName);
            program.Prepare();
            try
            {
                if (server)
                    domain.ExecuteAssembly(Path.Combine(Folder, "Grassland.exe"));
            }
            catch (Exception)
            {
                // The WPF application: no window under Mono.
            }
            // On a client, FileOrganizerModule adds its ribbon shortcut, a view.
            program.Start(server ? notUnderMono : notUnderMono.Concat(new[] { "FileOrganizer.FileOrganizerModule" }).ToArray());
        }

        /// <summary>Runs the job in the install, on its container; the job is a lambda that captures nothing.</summary>
        public TResult Run<TResult>(Func<IUnityContainer, TResult> job) => program.Run(job);

        public TResult Run<TArgument, TResult>(Func<IUnityContainer, TArgument, TResult> job, TArgument argument) => program.Run(job, argument);

        public void Dispose()
        {
            AppDomain.Unload(domain);
            Directory.Delete(Folder, true);
        }

        /// <summary>The program in its domain.</summary>
        public class Program : MarshalByRefObject
        {
            private IUnityContainer container;

            /// <summary>The shadows of the WPF types.</summary>
            public void Prepare() => FileOrganizer.Tests.WpfShadow.Install();

            public void Start(string[] skipped) => inside(() =>
            {
                // Mono's settings provider leaves the userSettings of Grassland.exe.config unread (.NET
                // reads them): the section's values are given to the settings here.
                var settings = (ApplicationSettingsBase)Type.GetType("ObsaLin.Properties.Settings, Grassland.Business").GetProperty("Default").GetValue(null);
                foreach (SettingElement setting in ((ClientSettingsSection)ConfigurationManager.GetSection("userSettings/ObsaLin.Properties.Settings")).Settings)
                    settings[setting.Name] = Convert.ChangeType(setting.Value.ValueXml.InnerText, settings.Properties[setting.Name].PropertyType);
                // Started from its folder, as README's start notes say (the first run reads Documents\ there).
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                var bootstrapper = new Grassland.Tests.ShellBootstrapper();
                bootstrapper.Configure();
                container = bootstrapper.Container;
                bootstrapper.Catalog.Initialize();
                var initializer = container.Resolve<IModuleInitializer>();
                foreach (var module in bootstrapper.Catalog.Modules.Where(x => !skipped.Contains(x.ModuleType.Split(',')[0])))
                    initializer.Initialize(module);
                return true;
            });

            public TResult Run<TResult>(Func<IUnityContainer, TResult> job) => inside(() => job(container));

            public TResult Run<TArgument, TResult>(Func<IUnityContainer, TArgument, TResult> job, TArgument argument) => inside(() => job(container, argument));

            /// <summary>An exception leaves the domain as its text (not every exception type can cross).</summary>
            private static TResult inside<TResult>(Func<TResult> job)
            {
                try
                {
                    return job();
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException(e.ToString());
                }
            }

            public override object InitializeLifetimeService() => null;
        }
    }
}
