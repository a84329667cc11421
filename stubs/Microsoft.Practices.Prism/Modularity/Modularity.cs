// Stand-in for Prism 4: modules. A catalog lists the modules (DirectoryModuleCatalog finds them in
// the assemblies of a folder); the module manager has each one created through the service locator
// (so the container injects its dependencies) and initialized, in catalog order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.Logging;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    /// <summary>
    /// Only the first and last states exist here, while Prism's ModuleState also has LoadingTypes,
    /// ReadyForInitialization and Initializing.
    /// </summary>
    public enum ModuleState { NotStarted, Initialized }

    public class ModuleInfo
    {
        public ModuleInfo() { }

        public ModuleInfo(string name, string type)
        {
            ModuleName = name;
            ModuleType = type;
        }

        public string ModuleName { get; set; }

        /// <summary>The assembly-qualified name of the module's type.</summary>
        public string ModuleType { get; set; }

        public ModuleState State { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void AddModule(ModuleInfo moduleInfo);

        void Initialize();
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> items = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules => items;

        public virtual void AddModule(ModuleInfo moduleInfo)
        {
            if (moduleInfo == null) throw new ArgumentNullException(nameof(moduleInfo));
            items.Add(moduleInfo);
        }

        public ModuleCatalog AddModule(Type moduleType)
        {
            AddModule(new ModuleInfo(moduleType.Name, moduleType.AssemblyQualifiedName));
            return this;
        }

        /// <summary>
        /// Does nothing here, while Prism's catalog validates at this point and rejects duplicate
        /// module names and missing or cyclic dependencies.
        /// </summary>
        public virtual void Initialize() { }
    }

    /// <summary>Lists every IModule class found in the assemblies (*.dll) of <see cref="ModulePath"/>.</summary>
    public class DirectoryModuleCatalog : ModuleCatalog
    {
        private bool loaded;

        public string ModulePath { get; set; }

        public override void Initialize()
        {
            if (loaded) return;
            loaded = true;
            if (string.IsNullOrEmpty(ModulePath)) throw new InvalidOperationException("ModulePath is not set.");
            string path = ModulePath.Replace('\\', Path.DirectorySeparatorChar);
            if (!Path.IsPathRooted(path)) path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            if (!Directory.Exists(path)) throw new InvalidOperationException("Module directory '" + path + "' was not found.");

            foreach (var file in Directory.GetFiles(path, "*.dll").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                Assembly assembly = Load(file);
                if (assembly == null) continue;
                foreach (var type in LoadableTypes(assembly))
                {
                    // The module name is always the type's name here, while Prism's directory
                    // catalog takes the name, the dependencies and the startup mode from the
                    // class's ModuleAttribute when it has one.
                    if (IsModule(type)) AddModule(new ModuleInfo(type.Name, type.AssemblyQualifiedName));
                }
            }
        }

        /// <summary>The assembly in the file, the already loaded one when it has the same name.</summary>
        private static Assembly Load(string file)
        {
            AssemblyName name;
            try { name = AssemblyName.GetAssemblyName(file); }
            catch (BadImageFormatException) { return null; }
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == name.FullName)
                ?? Assembly.LoadFrom(file);
        }

        /// <summary>A concrete IModule class; false for a type that cannot be loaded here (e.g. a WPF type under Mono).</summary>
        private static bool IsModule(Type type)
        {
            try { return type.IsClass && !type.IsAbstract && typeof(IModule).IsAssignableFrom(type); }
            catch (TypeLoadException) { return false; }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }

    public interface IModuleInitializer
    {
        void Initialize(ModuleInfo moduleInfo);
    }

    public class ModuleInitializer : IModuleInitializer
    {
        private readonly IServiceLocator serviceLocator;
        private readonly ILoggerFacade logger;

        public ModuleInitializer(IServiceLocator serviceLocator, ILoggerFacade loggerFacade)
        {
            this.serviceLocator = serviceLocator ?? throw new ArgumentNullException(nameof(serviceLocator));
            logger = loggerFacade ?? throw new ArgumentNullException(nameof(loggerFacade));
        }

        public void Initialize(ModuleInfo moduleInfo)
        {
            if (moduleInfo == null) throw new ArgumentNullException(nameof(moduleInfo));
            try
            {
                Type type = FindType(moduleInfo.ModuleType)
                    ?? throw new InvalidOperationException("Module type '" + moduleInfo.ModuleType + "' was not found.");
                var module = (IModule)serviceLocator.GetInstance(type);
                module.Initialize();
            }
            catch (Exception e)
            {
                logger.Log("Module '" + moduleInfo.ModuleName + "' failed to initialize: " + e, Category.Exception, Priority.High);
                // Prism raises ModuleInitializeException here, while this stub wraps the error in
                // InvalidOperationException.
                throw new InvalidOperationException("Module '" + moduleInfo.ModuleName + "' failed to initialize.", e);
            }
        }

        /// <summary>By assembly-qualified name, also among assemblies loaded from a module folder.</summary>
        private static Type FindType(string assemblyQualifiedName)
        {
            Type type = Type.GetType(assemblyQualifiedName, false);
            if (type != null) return type;
            int comma = assemblyQualifiedName.IndexOf(',');
            if (comma < 0) return null;
            string typeName = assemblyQualifiedName.Substring(0, comma).Trim();
            string assemblyName = assemblyQualifiedName.Substring(comma + 1).Trim();
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.FullName == assemblyName || a.GetName().Name == assemblyName)
                .Select(a => a.GetType(typeName, false))
                .FirstOrDefault(t => t != null);
        }
    }

    public interface IModuleManager
    {
        void Run();
    }

    public class ModuleManager : IModuleManager
    {
        private readonly IModuleInitializer moduleInitializer;
        private readonly IModuleCatalog moduleCatalog;
        private readonly ILoggerFacade logger;

        public ModuleManager(IModuleInitializer moduleInitializer, IModuleCatalog moduleCatalog, ILoggerFacade loggerFacade)
        {
            this.moduleInitializer = moduleInitializer ?? throw new ArgumentNullException(nameof(moduleInitializer));
            this.moduleCatalog = moduleCatalog ?? throw new ArgumentNullException(nameof(moduleCatalog));
            logger = loggerFacade ?? throw new ArgumentNullException(nameof(loggerFacade));
        }

        /// <summary>Initializes, in catalog order, every module not initialized yet.</summary>
        public void Run()
        {
            moduleCatalog.Initialize();
            // This stub follows catalog order only and ignores dependencies and initialization
            // modes. Prism instead orders modules by DependsOn and does not start OnDemand modules
            // here.
            foreach (var module in moduleCatalog.Modules.ToList())
            {
                if (module.State == ModuleState.Initialized) continue;
                logger.Log("Initializing module " + module.ModuleName, Category.Debug, Priority.Low);
                moduleInitializer.Initialize(module);
                module.State = ModuleState.Initialized;
            }
        }
    }
}
