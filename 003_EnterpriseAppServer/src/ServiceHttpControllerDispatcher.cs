using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;

namespace Enterprise.AppServer
{
    /// <summary>
    /// Handler attached to the "service/{controller}/{id}" route. For each request it adds a
    /// "service" route value, so ServiceControllerSelector reads the name as an entity. It then
    /// selects and creates the controller and runs it directly, instead of going through Web API's
    /// default controller dispatcher. The action is still chosen by the configured action selector
    /// when the controller executes.
    /// </summary>
    public class ServiceHttpControllerDispatcher : HttpMessageHandler
    {
        private readonly HttpConfiguration _configuration;
        private IHttpControllerSelector _controllerSelector;
        public HttpConfiguration Configuration
        {
            get { return _configuration; }
        }

        private IHttpControllerSelector ControllerSelector 
        { 
            // Fetched on first use rather than in the constructor: StartUp builds this dispatcher
            // before it replaces the controller selector, so early fetching would keep the default
            // selector.
            get { return _controllerSelector ?? (_controllerSelector = _configuration.Services.GetHttpControllerSelector()); }
        }

        public ServiceHttpControllerDispatcher(HttpConfiguration configuration)
        {
            _configuration = configuration;
        }

        protected override Task<HttpResponseMessage> SendAsync(System.Net.Http.HttpRequestMessage request, CancellationToken cancellationToken)
        {
             return SendAsyncInternal(request, cancellationToken);
        }

        private Task<HttpResponseMessage> SendAsyncInternal(System.Net.Http.HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var routeData = request.GetRouteData();
            // Route values are created per request; this marker is what ServiceControllerSelector
            // looks for.
            routeData.Values.Add("service", "service");
            var controllerDescriptor = ControllerSelector.SelectController(request);

            IHttpController controller = controllerDescriptor.CreateController(request);

            var controllerContext = new HttpControllerContext(request.GetRequestContext(), request, controllerDescriptor, controller);
            controllerContext.Controller = controller;
            controllerContext.ControllerDescriptor = controllerDescriptor;
            return controller.ExecuteAsync(controllerContext, cancellationToken);
        }
    }
}
