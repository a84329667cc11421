// Stand-in for UnityConfiguration's UnityRegistry: a registry records assembly scans in its
// constructor (Scan); container.Configure(x => x.AddRegistry<TRegistry>()) runs them against a
// Unity container.
using System;
using System.Collections.Generic;

namespace UnityConfiguration
{
    public class UnityRegistry
    {
        private readonly List<Action<IUnityContainer>> steps = new List<Action<IUnityContainer>>();

        /// <summary>Records a scan: the assemblies to look in and the conventions that register
        /// the types found there.</summary>
        public void Scan(Action<IAssemblyScanner> scan)
        {
            var scanner = new AssemblyScanner();
            scan(scanner);
            steps.Add(scanner.Apply);
        }

        /// <summary>Adds the registrations of another registry.</summary>
        public void AddRegistry<TRegistry>() where TRegistry : UnityRegistry, new()
        {
            var registry = new TRegistry();
            steps.Add(registry.Apply);
        }

        internal void Apply(IUnityContainer container)
        {
            foreach (var step in steps) step(container);
        }
    }

    public static class UnityContainerConfigurationExtensions
    {
        /// <summary>Applies the registries added in configuration to the container, e.g.
        /// container.Configure(x => x.AddRegistry&lt;GenericServiceRegistry&gt;()).</summary>
        public static IUnityContainer Configure(this IUnityContainer container, Action<UnityRegistry> configuration)
        {
            var registry = new UnityRegistry();
            configuration(registry);
            registry.Apply(container);
            return container;
        }
    }
}
