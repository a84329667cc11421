// Stand-in for Prism 4 (Microsoft.Practices.Prism.UnityExtensions): the service-locator adapter
// over a Unity container, TryResolve, and the container extension the bootstrapper adds.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.UnityExtensions
{
    /// <summary>The common service locator, answered by a Unity container.</summary>
    public class UnityServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly IUnityContainer unityContainer;

        public UnityServiceLocatorAdapter(IUnityContainer unityContainer)
        {
            this.unityContainer = unityContainer ?? throw new ArgumentNullException(nameof(unityContainer));
        }

        protected override object DoGetInstance(Type serviceType, string key) => unityContainer.Resolve(serviceType, key);

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => unityContainer.ResolveAll(serviceType);
    }

    public static class UnityContainerHelper
    {
        /// <summary>The resolved <typeparamref name="T"/>, or default(T) when the container cannot build it.</summary>
        public static T TryResolve<T>(this IUnityContainer container)
        {
            try
            {
                return container.Resolve<T>();
            }
            catch (ResolutionFailedException)
            {
                return default(T);
            }
        }
    }

    /// <summary>
    /// The container extension the bootstrapper adds. Unity 5 answers IsRegistered (which
    /// RegisterTypeIfMissing asks) itself, so the extension adds nothing to the container.
    /// </summary>
    public class UnityBootstrapperExtension : UnityContainerExtension
    {
        protected override void Initialize() { }
    }
}
