/*
 * Generic CRUD endpoints for any entity type T, all delegating to the injected IServiceBase of T.
 * Reads accept a comma-separated includes query parameter that names related data to load. Queries
 * of type Enum get their filter type qualified with T's namespace. Enum types in that namespace
 * can be listed through reflection as maps from value to display name.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;

namespace Enterprise.AppServer.WebAPI
{
    [RoutePrefix("api/Service")]
    public class ServiceController<T> : ApiController 
        where T : GrasslandEntity, new()
    {
        [Dependency]
        public IServiceBase<T> Service { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }

        public ServiceController()
        {

        }

        public object GetId(string id)
        {
            // Duplicate query parameter names make ToDictionary throw. includes=Stock, Store
            // becomes the array Stock and Store with spaces trimmed; without the parameter,
            // includes stays null.
            var queryString = Request.GetQueryNameValuePairs().ToDictionary(x => x.Key, y => y.Value);
            string[] includes = null;
            if (queryString.ContainsKey("includes"))
            {
                var data = queryString["includes"].Split(',');
                includes = data.Select(x => x.Trim()).ToArray();

            }
            return Service.GetItem(id, includes);
        }

        [Route("Query")]
        public object GetQuery(QueryModel queryModel)
        {
            // A missing body is treated as an empty query.
            if (queryModel == null) queryModel = new QueryModel();
            if (queryModel.QueryType == "Enum")
            {
                // For Enum queries FilterType becomes a full name under T's namespace: namespace
                // X, Type Order and FilterType Status give X.Order.Status.
                var typeName = string.Format("{0}.{1}.{2}", typeof(T).Namespace, queryModel.Type, queryModel.FilterType);
                queryModel.FilterType = typeName;
            }
            return Service.Query(queryModel);
        }

        [Route("List")]
        public object GetList()
        {
            var queryString = Request.GetQueryNameValuePairs().ToDictionary(x => x.Key, y => y.Value);
            string[] includes = null;
            if (queryString.ContainsKey("includes"))
            {
                var data = queryString["includes"].Split(',');
                includes = data.Select(x => x.Trim()).ToArray();

            }
            var queryModel = new QueryModel { Includes = includes};
            // Returns only the List of the query result, with no filter apart from the includes.
            return Service.Query(queryModel).List;
        }

        public object Post(T data)
        {
            Request.Content.ReadAsStringAsync().ContinueWith(x => { Console.Write(x); });
            return Service.Submit(data);
        }

        [Route("Delete")]
        public object PostDelete(T data)
        {
            Request.Content.ReadAsStringAsync().ContinueWith(x => { Console.Write(x); });
            (Service as IDeleteService<T>).Delete(data);
            return Ok();
        }

        [Route("EnumCollection")]
        public object GetEnumCollection(string name)
        {
            // The enum is looked up by name in T's namespace across every loaded assembly, and the
            // first assembly that holds it decides; no match returns null.
            var typeName = string.Format("{0}.{1}", typeof(T).Namespace, name);
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = a.GetType(typeName);
                if (type != null)
                {
                    // Only enums with an int underlying type pass, because getDescription casts
                    // each value to int.
                    if (!type.IsEnum)
                        throw new ArgumentException("T is not an Enum type");
                    var underlyingType = Enum.GetUnderlyingType(type);
                    if (underlyingType != typeof(int))
                        throw new ArgumentException("The underlying type of the enum T is not Int32");

                    return getDescription(type);
                }
            }
            return null;
        }

        private static Dictionary<int, string> getDescription(Type enumeration)
        {
            if (!enumeration.IsEnum)
                throw new ArgumentException("passed type must be of Enum type", "enumerationValue");
            var description = new Dictionary<int, string>();
            var members = enumeration.GetMembers().Where(m => m.MemberType == MemberTypes.Field);
            // Each value is keyed by its int and mapped to the text DisplayNameHelper gives it.
            foreach (var value in Enum.GetValues(enumeration))
            {
                var text = DisplayNameHelper.GetDisplayName(value);
                description.Add((int)value, text);
            }
            return description;
        }
    }
}
