using Enterprise.AppServer.WebAPI;
using System.Net.Http;
using Grassland.Services;
using System.Linq;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http;

namespace Enterprise.AppServer
{
    /// <summary>
    /// When the route data has a "service" key, which ServiceHttpControllerDispatcher adds, the
    /// controller name is read as an entity name. A case-insensitive match among EntityProvider's
    /// types gives a descriptor for ServiceController&lt;T&gt; closed over that type. Otherwise, or
    /// when no entity matches, Web API's usual class-name lookup runs, limited to the assemblies
    /// that OwnAssembliesResolver returns.
    /// </summary>
    public class ServiceControllerSelector : DefaultHttpControllerSelector
    {
        private readonly HttpConfiguration _configuration;
        public ServiceControllerSelector(HttpConfiguration configuration)
            : base(configuration)
        {
            _configuration = configuration;
        }

        public override HttpControllerDescriptor SelectController(HttpRequestMessage request)
        {
            if (request.GetRequestContext().RouteData.Values.ContainsKey("service"))
            {
                // Get name of requested controller
                string controllerName = GetControllerName(request);

                //Resolve grassland service first
                var serviceEntityType = EntityProvider.GetTypes().FirstOrDefault(x => x.Name.ToLowerInvariant() == controllerName.ToLowerInvariant());
                // For example, "product" or "Product" matches an entity type named Product and
                // yields ServiceController<Product>.
                if (serviceEntityType != null && !string.IsNullOrEmpty(controllerName))
                {
                    var serviceType = typeof(ServiceController<>).MakeGenericType(serviceEntityType);
                    return new HttpControllerDescriptor(_configuration, controllerName, serviceType);
                }
            }

            return base.SelectController(request);
        }
    }
}
