using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Grassland.Client
{
    /// <summary>
    /// Mono builds a configured client endpoint's contract from its name (the endpoint's contract
    /// attribute): what Type.GetType cannot place it looks for among every type of each loaded
    /// assembly in turn, and fails at the first assembly holding a type it cannot load (a WPF type,
    /// under Mono). The clients register their contracts here, before they build their channel
    /// factories, and the names are answered from them.
    /// </summary>
    public static class ContractTypes
    {
        private static readonly Dictionary<string, Assembly> contracts = new Dictionary<string, Assembly>();

        static ContractTypes()
        {
            AppDomain.CurrentDomain.TypeResolve += (sender, e) =>
            {
                lock (contracts)
                    return contracts.TryGetValue(e.Name, out var assembly) ? assembly : null;
            };
        }

        /// <summary>The contract and the contracts it extends.</summary>
        public static void Register(Type contract)
        {
            lock (contracts)
                foreach (var type in contract.GetInterfaces().Concat(new[] { contract }))
                    contracts[type.FullName] = type.Assembly;
        }
    }
}
