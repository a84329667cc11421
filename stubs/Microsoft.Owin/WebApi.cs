// Stand-in for Microsoft.AspNet.WebApi.Owin (UseWebApi): hands each request to Web API's HttpServer and
// writes its response back; a request no route matched goes on down the pipeline.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Hosting;
using System.Web.Http.Routing;
using Microsoft.Owin;

namespace Owin
{
    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            var server = new HttpMessageInvoker(new HttpServer(configuration), true);
            return app.Use(async (context, next) =>
            {
                // Katana's Web API adapter passes the OWIN request's CallCancelled token. This
                // stub sends with CancellationToken.None, so an aborted client request does not
                // cancel the Web API pipeline.
                using (var request = CreateRequest(context, configuration))
                using (var response = await server.SendAsync(request, CancellationToken.None))
                {
                    if (response.StatusCode == HttpStatusCode.NotFound && request.Properties.ContainsKey(HttpPropertyKeys.NoRouteMatched))
                    {
                        await next();
                        return;
                    }

                    var owinResponse = context.Response;
                    owinResponse.StatusCode = (int)response.StatusCode;
                    if (response.ReasonPhrase != null) owinResponse.ReasonPhrase = response.ReasonPhrase;
                    foreach (var header in response.Headers)
                        foreach (var value in header.Value) owinResponse.AppendHeader(header.Key, value);
                    if (response.Content == null)
                    {
                        owinResponse.ContentLength = 0;
                        return;
                    }
                    foreach (var header in response.Content.Headers.Where(h => h.Key != "Content-Length"))
                        owinResponse.AppendHeader(header.Key, string.Join(", ", header.Value));
                    owinResponse.ContentLength = response.Content.Headers.ContentLength;
                    if (context.Request.Method != "HEAD") await response.Content.CopyToAsync(owinResponse.Body);
                }
            });
        }

        /// <summary>The Web API request: method, URL, headers and body of the OWIN request, its OwinContext
        /// under "MS_OwinContext" and its user as the request context's principal.</summary>
        private static HttpRequestMessage CreateRequest(IOwinContext context, HttpConfiguration configuration)
        {
            var owinRequest = context.Request;
            var request = new HttpRequestMessage(new HttpMethod(owinRequest.Method), owinRequest.Uri);
            if (owinRequest.HasBody) request.Content = new StreamContent(owinRequest.Body);
            foreach (var name in owinRequest.Headers.AllKeys)
            {
                var values = owinRequest.Headers.GetValues(name);
                if (!request.Headers.TryAddWithoutValidation(name, values) && request.Content != null)
                    request.Content.Headers.TryAddWithoutValidation(name, values);
            }
            request.Properties["MS_OwinContext"] = context;

            var isLocal = IPAddress.TryParse(owinRequest.RemoteIpAddress, out var remote) && IPAddress.IsLoopback(remote);
            var policy = configuration.IncludeErrorDetailPolicy;
            // Katana takes VirtualPathRoot from the request's PathBase. Here it is always "/", so
            // Web API routes here do not account for a PathBase.
            request.SetRequestContext(new HttpRequestContext
            {
                Configuration = configuration,
                Principal = owinRequest.User,
                VirtualPathRoot = "/",
                IsLocal = isLocal,
                IncludeErrorDetail = policy == IncludeErrorDetailPolicy.Always || (policy != IncludeErrorDetailPolicy.Never && isLocal),
                Url = new UrlHelper(request),
            });
            return request;
        }
    }
}
