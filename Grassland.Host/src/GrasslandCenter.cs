/*
 * Gives callers one untyped entry point to every entity service. Each method passes an entity type
 * name and a method name to call. call turns the name into a Type, resolves that type's service
 * from the Unity container and invokes the method, looked up on a generic contract closed over the
 * same type. Results come back as object and are cast to GrasslandEntity or copied into lists. The
 * seed methods bypass call and use IGeneralSeedService. Container is property-injected and must be
 * set before any method runs.
 */
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Seeds;
using Microsoft.Practices.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Grassland.Host
{
    /// <summary>
    /// Serves IGrasslandCenter from the container: each call goes to the IServiceBase&lt;T&gt;
    /// registered for the named entity type.
    /// </summary>
    public class GrasslandCenter : IGrasslandCenter
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        public GrasslandEntity GetItemById(string typeName, int? id, string[] includes)
        {
            return (GrasslandEntity)this.call(typeof(IServiceBase<>), typeName, "GetItemById", id, includes);
        }

        public GrasslandEntity GetItem(string typeName, string id, string[] includes)
        {
            return (GrasslandEntity)this.call(typeof(IServiceBase<>), typeName, "GetItem", id, includes);
        }

        public List<GrasslandEntity> GetCollection(string typeName, string query, string[] includes)
        {
            // The method is taken from ICollectionService<T> but invoked on the resolved
            // IServiceBase<T> object, so that object must also implement ICollectionService<T>.
            // Otherwise reflection throws a TargetException, which passes through call as it is.
            var items = (IEnumerable)this.call(typeof(ICollectionService<>), typeName, "GetCollection", query, includes);

            // Every item must be a GrasslandEntity, or Cast throws InvalidCastException while the
            // list is built.
            return items.Cast<GrasslandEntity>().ToList();
        }

        public ResultSet<GrasslandEntity> Query(string typeName, QueryModel query)
        {
            // IResultSet is covariant, so any IResultSet<T> reads as IResultSet<GrasslandEntity>.
            var result = (IResultSet<GrasslandEntity>)this.call(typeof(IServiceBase<>), typeName, "Query", query);

            // The result is copied into a new ResultSet; a null List stays null rather than
            // becoming empty.
            return new ResultSet<GrasslandEntity>()
            {
                PageSize = result.PageSize,
                CurrentPage = result.CurrentPage,
                TotalItems = result.TotalItems,
                List = result.List == null ? null : result.List.ToList()
            };
        }

        public List<GrasslandEntity> GetAsyncCollection(string typeName, int startIndex, int size, string query, string[] includes)
        {
            var items = (IEnumerable)this.call(typeof(IAsyncCollectionService<>), typeName, "GetAsyncCollection", startIndex, size, query, includes);

            return items.Cast<GrasslandEntity>().ToList();
        }

        public int GetAsyncCollectionCount(string typeName, string query)
        {
            // The boxed result is unboxed as int, so the service method must return exactly int.
            return (int)this.call(typeof(IAsyncCollectionService<>), typeName, "GetAsyncCollectionCount", query);
        }

        public GrasslandEntity Submit(string typeName, GrasslandEntity model)
        {
            return (GrasslandEntity)this.call(typeof(IServiceBase<>), typeName, "Submit", model);
        }

        public void Delete(string typeName, GrasslandEntity item)
        {
            // Delete, too, needs the resolved service to implement IDeleteService<T>.
            this.call(typeof(IDeleteService<>), typeName, "Delete", item);
        }

        public GenericSeed Retrieve(string typeFullName)
        {
            return this.Container.Resolve<IGeneralSeedService>().Retrieve(typeFullName);
        }

        public void Save(GenericSeed seeds)
        {
            this.Container.Resolve<IGeneralSeedService>().Save(seeds);
        }

        /// <summary>
        /// Calls method, declared on the generic interface contract, on the IServiceBase of the
        /// named type; the service's own exception is thrown as it is.
        /// </summary>
        private object call(Type contract, string typeName, string method, params object[] arguments)
        {
            // throwOnError is true, so an unknown name throws TypeLoadException instead of
            // returning null. A name without its assembly is only found in the calling assembly or
            // mscorlib.
            var entityType = Type.GetType(typeName, true);

            // The service is always resolved as IServiceBase<T>, whichever contract names the
            // method.
            var service = this.Container.Resolve(typeof(IServiceBase<>).MakeGenericType(entityType));

            try
            {
                // GetMethod matches by name only, so each contract must declare exactly one public
                // method of that name. The arguments must fit its parameters in order and type;
                // Query, for example, passes one QueryModel.
                return contract.MakeGenericType(entityType).GetMethod(method).Invoke(service, arguments);
            }
            catch (TargetInvocationException exception)
            {
                // Invoke wraps the service's exception in TargetInvocationException;
                // Capture(...).Throw rethrows the inner one with its original stack trace, and the
                // throw after it is never reached.
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }
        }
    }
}
