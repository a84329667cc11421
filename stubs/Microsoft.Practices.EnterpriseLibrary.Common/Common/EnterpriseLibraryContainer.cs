// Stand-in for Enterprise Library 5's Microsoft.Practices.EnterpriseLibrary.Common.Configuration
// .EnterpriseLibraryContainer: the service locator that hands out the blocks' services
// (ExceptionManager, LogWriter, ValidatorFactory). Each service type is built once, from the
// application's configuration, and the same instance is returned afterwards.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using CommonServiceLocator;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public static class EnterpriseLibraryContainer
    {
        private static volatile IServiceLocator current;
        private static readonly object sync = new object();

        /// <summary>The locator of the Enterprise Library services; built on first use.</summary>
        public static IServiceLocator Current
        {
            get
            {
                if (current == null)
                {
                    lock (sync)
                    {
                        if (current == null) current = new BlockServiceLocator();
                    }
                }
                return current;
            }
            set { current = value; }
        }

        /// <summary>Builds each asked concrete service type once (its public parameterless
        /// constructor reads the configuration) and keeps it.</summary>
        private sealed class BlockServiceLocator : ServiceLocatorImplBase
        {
            private readonly ConcurrentDictionary<Type, object> instances = new ConcurrentDictionary<Type, object>();

            protected override object DoGetInstance(Type serviceType, string key)
            {
                if (serviceType.IsAbstract || serviceType.IsInterface || serviceType.GetConstructor(Type.EmptyTypes) == null)
                    throw new ActivationException("No Enterprise Library service of type " + serviceType.FullName + " is configured.");
                return instances.GetOrAdd(serviceType, t => Activator.CreateInstance(t));
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return new[] { DoGetInstance(serviceType, null) };
            }
        }
    }
}
