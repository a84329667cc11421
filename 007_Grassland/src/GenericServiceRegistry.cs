/*
 * Registers with the Unity container the types that a scan of the assemblies in the program's base
 * directory finds implementing the generic service interfaces or the generic document generator
 * interface. The bootstrapper adds one or both registries, depending on the kind of install.
 */
using System;
using UnityConfiguration;
using Grassland.Foundation;
using Grassland.Domain;

namespace Grassland
{
    public class GenericServiceRegistry : UnityRegistry
    {
        public GenericServiceRegistry()
        {
            Scan(_ =>
            {
                _.AssembliesInBaseDirectory();
                _.With<AddAllConvention>().TypesImplementing(typeof(IServiceBase<>)).WithName(x => String.Empty);
                _.With<AddAllConvention>().TypesImplementing(typeof(ICollectionService<>)).WithName(x => String.Empty);
            });
        }
    }

    public class DocumentGeneratorRegistry : UnityRegistry
    {
        public DocumentGeneratorRegistry()
        {
            Scan(_ =>
            {
                _.AssembliesInBaseDirectory();
                _.With<AddAllConvention>().TypesImplementing(typeof(IDocumentGenerator<>)).WithName(x => String.Empty);
            });
        }
    }
}
