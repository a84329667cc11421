// Stand-in for UnityConfiguration's assembly scanner: collects the assemblies to scan and the
// conventions to apply, then hands every type of those assemblies to each convention.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityConfiguration
{
    public interface IAssemblyScanner
    {
        /// <summary>Scans every .dll and .exe in the program's folder.</summary>
        void AssembliesInBaseDirectory();

        /// <summary>Adds a convention and returns it for its own settings.</summary>
        TConvention With<TConvention>() where TConvention : IAssemblyScannerConvention, new();
    }

    public interface IAssemblyScannerConvention
    {
        void Process(Type type, IUnityContainer container);
    }

    internal sealed class AssemblyScanner : IAssemblyScanner
    {
        private readonly List<Assembly> assemblies = new List<Assembly>();
        private readonly List<IAssemblyScannerConvention> conventions = new List<IAssemblyScannerConvention>();

        public void AssembliesInBaseDirectory()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var files = Directory.GetFiles(folder, "*.dll").Concat(Directory.GetFiles(folder, "*.exe")).OrderBy(x => x, StringComparer.OrdinalIgnoreCase);
            foreach (var file in files)
            {
                try
                {
                    var assembly = Assembly.LoadFrom(file);
                    if (!assemblies.Contains(assembly)) assemblies.Add(assembly);
                }
                catch (BadImageFormatException)
                {
                    // a native library beside the program
                }
                catch (FileLoadException)
                {
                }
            }
        }

        public TConvention With<TConvention>() where TConvention : IAssemblyScannerConvention, new()
        {
            var convention = new TConvention();
            conventions.Add(convention);
            return convention;
        }

        public void Apply(IUnityContainer container)
        {
            foreach (var type in assemblies.SelectMany(Types))
            {
                foreach (var convention in conventions) convention.Process(type, container);
            }
        }

        // The types of an assembly that load; those whose dependencies are missing are skipped.
        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(x => x != null);
            }
        }
    }
}
