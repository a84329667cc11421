/*
 * Adapts a Unity container to Web API's dependency resolver. Resolution failures come back as null
 * or an empty list so Web API falls back to its own defaults, and each scope is a child container.
 */
using System.Collections.Generic;
using System.Web.Http.Dependencies;
using Microsoft.Practices.Unity;
using System;
using Grassland.Foundation;

namespace FileOrganizer
{
    public class UnityResolver : IDependencyResolver
    {
        protected IUnityContainer container;

        public UnityResolver(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            this.container = container;
        }

        public object GetService(Type serviceType)
        {
            try
            {
                return container.Resolve(serviceType);
            }
            catch (ResolutionFailedException)
            {
                return null;
            }
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            try
            {
                return container.ResolveAll(serviceType);
            }
            catch (ResolutionFailedException)
            {
                return new List<object>();
            }
        }

        public IDependencyScope BeginScope()
        {
            var child = container.CreateChildContainer();
            // A container-controlled lifetime in the child gives each scope, such as one request,
            // its own authentication manager instance, shared within that scope.
            child.RegisterType<IGrasslandAuthenticationManager, ManualAuthenticationManager>(new ContainerControlledLifetimeManager());
            return new UnityResolver(child);
        }

        public void Dispose()
        {
            // For a scope this disposes the child container and the instances it owns.
            container.Dispose();
        }
    }
}
