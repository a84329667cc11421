using Microsoft.Practices.Prism.Modularity;

namespace Grassland.Tests
{
    /// <summary>The bootstrapper's steps before the shell, called as Run calls them.</summary>
    internal class ShellBootstrapper : GrasslandBootstrapper
    {
        public IModuleCatalog Catalog => ModuleCatalog;

        public void Configure()
        {
            Logger = CreateLogger();
            ModuleCatalog = CreateModuleCatalog();
            ConfigureModuleCatalog();
            Container = CreateContainer();
            ConfigureContainer();
            ConfigureServiceLocator();
        }
    }
}
