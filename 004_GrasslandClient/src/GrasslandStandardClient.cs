/*
 * Implements the standard entity service contracts by forwarding each call to a generic
 * IGrasslandCenter service, along with the entity's assembly-qualified type name. Every method
 * passes a lambda to call, which opens a channel from the base class factory, runs the lambda and
 * routes failures through the Enterprise Library exception policy. Results are cast back to
 * TEntity, and collections are materialized with ToList while the channel is still open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Host;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

namespace Grassland.Client
{
    /// <summary>
    /// A base class for implementation of the WCF proxy of IGrasslandCenter<TEntity>, the client side of the standard PubSub framework, it will bind the service automatically, and implementation all the basic methods.
    /// Inherit this class if you want to implementation a simple standard business entity service.
    /// </summary>
    public class GrasslandStandardClient<TEntity, TChannel> : GrasslandClientBase<TChannel>,
        IServiceBase<TEntity>, ICollectionService<TEntity>, IDeleteService<TEntity>, IAsyncServiceBase<TEntity>
        where TEntity : GrasslandEntity, new()
        where TChannel : IGrasslandCenter
    {

        /// <summary>
        /// Injected by Unity after construction. call reads it only when an operation fails.
        /// </summary>
        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }

        protected override string endPoint
        {
            // Read during base construction, so it returns a constant rather than anything this
            // class's constructor sets.
            get { return "grasslandEndpoint"; }
        }

        public GrasslandStandardClient(IGrasslandSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {
            // Applies the ServerAddress rewrite to the factory built during base construction,
            // keeping its path and identity.
            if (!string.IsNullOrEmpty(localSettingsManager.ServerAddress))
            {
                var uri = ChannelFactory.Endpoint.Address.Uri;
                var endpoint = new System.ServiceModel.EndpointAddress(new Uri(@"net.tcp://" + localSettingsManager.ServerAddress + uri.LocalPath), ChannelFactory.Endpoint.Address.Identity);
                ChannelFactory.Endpoint.Address = endpoint;
            }
        }

        /// <summary>
        /// Field initializers run before the base constructor, so this name is ready even while the
        /// base class is being constructed.
        /// </summary>
        private string assemblyQualifiedName = typeof(TEntity).AssemblyQualifiedName;

        public TEntity GetItemById(int? id, string[] includes = null)
        {
            return call(proxy => (TEntity)proxy.GetItemById(assemblyQualifiedName, id, includes));
        }

        public TEntity GetItem(string id, string[] includes = null)
        {
            return call(proxy => (TEntity)proxy.GetItem(assemblyQualifiedName, id, includes));
        }

        public IEnumerable<TEntity> GetCollection(string query = null, params string[] includes)
        {
            // ToList runs inside call, so every item is read before the channel is disposed. A
            // lazy sequence would instead be enumerated after the channel closed.
            return call(proxy => proxy.GetCollection(assemblyQualifiedName, query, includes).Cast<TEntity>().ToList());
        }

        public IEnumerable<TEntity> GetAsyncCollection(int startIndex, int size, string query = null, string[] includes = null)
        {
            return call(proxy => proxy.GetAsyncCollection(assemblyQualifiedName, startIndex, size, query, includes).Cast<TEntity>().ToList());
        }

        public int GetAsyncCollectionCount(string query = null)
        {
            // When the policy swallows a failure, this returns 0, the default for int.
            return call(proxy => proxy.GetAsyncCollectionCount(assemblyQualifiedName, query));
        }

        public IResultSet<TEntity> Query(QueryModel query)
        {
            return call(proxy =>
            {
                var result = proxy.Query(assemblyQualifiedName, query);
                // The paging fields are copied as they are. A null List stays null rather than
                // becoming an empty list.
                return new ResultSet<TEntity>()
                {
                    PageSize = result.PageSize,
                    CurrentPage = result.CurrentPage,
                    TotalItems = result.TotalItems,
                    List = result.List == null ? null : result.List.Cast<TEntity>().ToList()
                };
            });
        }

        public TEntity Submit(TEntity model)
        {
            return call(proxy => (TEntity)proxy.Submit(assemblyQualifiedName, model));
        }

        public void Delete(TEntity item)
        {
            // The lambda returns true only to fit the Func signature of call. A swallowed failure
            // gives false, which is discarded.
            call(proxy => { proxy.Delete(assemblyQualifiedName, item); return true; });
        }

        /// <summary>
        /// One channel per call. A failure aborts the channel and goes through the "GrasslandPolicy";
        /// when the policy swallows it the call returns null.
        /// </summary>
        private TResult call<TResult>(Func<TChannel, TResult> operation)
        {
            // The factory is read on every call, so a factory rebuilt after a user change is used
            // by the next call.
            var proxy = ChannelFactory.CreateChannel();
            using (proxy as IDisposable)
            {
                try
                {
                    return operation(proxy);
                }
                catch (Exception ex)
                {
                    ((ICommunicationObject)proxy).Abort();
                    // Abort runs first so that the Dispose at the end of the using block does not
                    // try to close a faulted channel. HandleException returning true asks for a
                    // rethrow, and the bare throw keeps the original stack trace.
                    if (ExceptionManager.HandleException(ex, "GrasslandPolicy"))
                        throw;

                    return default(TResult);
                }
            }
        }

    }
}
