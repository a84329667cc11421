using Enterprise.AppServer.WebAPI;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Routing;

namespace Enterprise.AppServer
{
    /// <summary>
    /// Chooses actions for the generic ServiceController&lt;&gt; types that
    /// ServiceControllerSelector creates; every other controller goes through Web API's default
    /// selection. For service controllers, the choice depends only on the HTTP verb and the {id}
    /// route value, matched case-insensitively. POST goes to Post, or to PostDelete when id is
    /// "delete". Other verbs use id: "query" → GetQuery, "list" → GetList, "enumcollection" →
    /// GetEnumCollection, any other value → GetId, and no id → GetList. The controller must declare
    /// each of these action names, because First() throws when the mapping has none.
    /// </summary>
    public class ServiceActionSelector : ApiControllerActionSelector
    {
        public override HttpActionDescriptor SelectAction(HttpControllerContext controllerContext)
        {
            //Determine whether controller context was initialized by service factory
            if (controllerContext.ControllerDescriptor.ControllerType.IsGenericType && controllerContext.ControllerDescriptor.ControllerType.GetGenericTypeDefinition() == typeof(ServiceController<>))
            {
                var apiActionMapping = GetActionMapping(controllerContext.ControllerDescriptor);
                return FindMatchingActions(controllerContext);
            }
            else
            {
                return base.SelectAction(controllerContext);
            }
        }

        private HttpActionDescriptor FindMatchingActions(HttpControllerContext controllerContext, bool ignoreVerbs = false)
        {
            var routeData = controllerContext.RouteData;
            var subRouteData = routeData.GetSubRoutes();
            var methodMappings = this.GetActionMapping(controllerContext.ControllerDescriptor);

            // Only POST is treated separately; PUT, DELETE and every other verb follow the GET
            // rules below.
            if (controllerContext.Request.Method == HttpMethod.Post)
            {
                if (routeData.Values.ContainsKey("id") && routeData.Values["id"].ToString().ToLowerInvariant() == "delete")
                    return methodMappings["PostDelete"].First();

                return methodMappings["Post"].First();
            }
            if (routeData.Values.ContainsKey("id"))
            {
                if (routeData.Values["id"].ToString().ToLowerInvariant() == "query")
                {
                    var actionDescriptor = methodMappings["GetQuery"].First();
                    var paramDescriptor = actionDescriptor.ActionBinding.ParameterBindings.First().Descriptor;
                    var controller = controllerContext.Controller;
                    // The controller's Service property is read by reflection. The runtime type of
                    // that service decides the query model type through its
                    // ServiceQueryTypeAttribute, and QueryModel is the default.
                    var serviceProperty = controller.GetType().GetProperty("Service");
                    var service = serviceProperty.GetValue(controller);
                    var serviceQueryTypeAttribute = AttributeRetriever.GetAttribute<ServiceQueryTypeAttribute>(service.GetType());
                    var paramType = typeof(QueryModel);
                    if (serviceQueryTypeAttribute != null)
                    {
                        paramType = serviceQueryTypeAttribute.QueryType;
                    }
                    //Add new query param binding
                    actionDescriptor.ActionBinding.ParameterBindings = new[] { new FromQuery.FromQueryParameterBinding(paramDescriptor) { ParameterName = "queryModel", ParameterType = paramType } };
                    return actionDescriptor;
                }
                else if (routeData.Values["id"].ToString().ToLowerInvariant() == "list")
                {
                    var actionDescriptor = methodMappings["GetList"].First();
                    var controller = controllerContext.Controller;
                    var serviceProperty = controller.GetType().GetProperty("Service");
                    var service = serviceProperty.GetValue(controller);
                    var serviceQueryTypeAttribute = AttributeRetriever.GetAttribute<ServiceQueryTypeAttribute>(service.GetType());

                    return actionDescriptor;
                }
                else if (routeData.Values["id"].ToString().ToLowerInvariant() == "enumcollection")
                {
                    return methodMappings["GetEnumCollection"].First();
                }
                // Any other id value, such as "7", is taken as an item id.
                return methodMappings["GetId"].First();
            }
            else
            {
                return methodMappings["GetList"].First();
            }
        }
    }
}
