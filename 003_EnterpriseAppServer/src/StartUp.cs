using Enterprise.AppServer.WebAPI;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Services;

using Microsoft.Owin;
using Microsoft.Owin.Builder;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.Security.OAuth;
using Microsoft.Owin.StaticFiles;
using Microsoft.Owin.StaticFiles.ContentTypes;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Owin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dependencies;
using System.Web.Http.Dispatcher;
using System.Web.Http.Routing;

namespace Enterprise.AppServer
{
    /// <summary>
    /// Builds the OWIN pipeline. Middleware runs in registration order: request logging, CORS
    /// allowing any origin, the OAuth token endpoint and bearer authentication, a static file
    /// server for the "App" folder beside the assembly, then Web API. Because OAuth is registered
    /// before the file server and Web API, the bearer token has already set the request user by the
    /// time the authorize filter runs. Static files are served by their own middleware, so Web API
    /// filters never apply to them.
    /// </summary>
    public class StartUp
    {
        public void Configuration(IAppBuilder appBuilder) {
            // Logs the method and path before the rest of the pipeline runs and the status code
            // after it returns, so the logged status is the final one.
            appBuilder.Use(async (env, next) =>
            {
                Console.WriteLine("Http method: " + env.Request.Method + ", path: " + env.Request.Path);
                await next();
                Console.WriteLine("Response code: " + env.Response.StatusCode);
            }
            );

            var curPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var docPath = Path.Combine(curPath, "App");

            var fileServerOptions = new FileServerOptions
            {
                FileSystem = new PhysicalFileSystem(docPath),
            };

            appBuilder.UseCors(Microsoft.Owin.Cors.CorsOptions.AllowAll);

            //Enable OAuth Authentication
            this.ConfigureOAuth(appBuilder);

            // The .apk mapping lets the static file middleware serve those files; by default it
            // does not serve extensions it has no content type for.
            fileServerOptions.StaticFileOptions.ContentTypeProvider = new APKContentTypeProvider();
            appBuilder.UseFileServer(fileServerOptions);

            var config = new HttpConfiguration();
            // Requests whose Accept header asks for text/html, as browsers send, get JSON back
            // instead of a formatter error.
            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            config.Formatters.JsonFormatter.SerializerSettings.PreserveReferencesHandling = PreserveReferencesHandling.None;
            // A saved document's lines point back to it: that reference is left out of the answer.
            config.Formatters.JsonFormatter.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;

            //Enable IOC
            config.DependencyResolver = new UnityResolver(ServiceLocator.Current.GetInstance<IUnityContainer>());
            // Applies GrasslandAuthorizeAttribute to every Web API action.
            config.Filters.Add(new GrasslandAuthorizeAttribute());
            // Attribute routes, such as api/mobile/Update, are mapped before the convention
            // routes.
            config.MapHttpAttributeRoutes();
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{id}", new { id = RouteParameter.Optional });
            // Only this route uses ServiceHttpControllerDispatcher, so only its requests get the
            // "service" marker.
            config.Routes.MapHttpRoute("DefaultService", "service/{controller}/{id}", new { id = RouteParameter.Optional }, null,
                new ServiceHttpControllerDispatcher(config));

            // These replacements apply to all routes. Each custom selector acts only on service
            // requests or ServiceController<> types and hands everything else to the default
            // behaviour.
            config.Services.Replace(typeof(IHttpControllerSelector), new ServiceControllerSelector(config));
            config.Services.Replace(typeof(IHttpActionSelector), new ServiceActionSelector());
            config.Services.Replace(typeof(IAssembliesResolver), new OwnAssembliesResolver());

            appBuilder.UseWebApi(config);
            // Completes the route and service setup at startup instead of on the first request.
            config.EnsureInitialized();
        }

        public class APKContentTypeProvider : FileExtensionContentTypeProvider
        {
            public APKContentTypeProvider()
                : base()
            {
                this.Mappings.Add(".apk", "application/octet-stream");
            }
        }

        /// <summary>
        /// The controllers of this assembly only: FileOrganizer's web host runs in the same program,
        /// with controllers of the same names (Transfer).
        /// </summary>
        public class OwnAssembliesResolver : IAssembliesResolver
        {
            public ICollection<Assembly> GetAssemblies()
            {
                return new[] { typeof(StartUp).Assembly };
            }
        }

        public void ConfigureOAuth(IAppBuilder app)
        {
            // The token endpoint is /token and tokens last 14 days; AllowInsecureHttp also accepts
            // token requests over plain HTTP. The provider is resolved through Unity so its
            // SecurityGuard gets injected.
            var oAuthServerOptions = new OAuthAuthorizationServerOptions
            {
                AllowInsecureHttp = true,
                TokenEndpointPath = new PathString("/token"),
                AccessTokenExpireTimeSpan = TimeSpan.FromDays(14),
                Provider = ServiceLocator.Current.GetInstance<IUnityContainer>().Resolve<GrasslandOAuthAuthorizationServerProvider>()
            };

            app.UseOAuthAuthorizationServer(oAuthServerOptions);
            // Reads Authorization: Bearer tokens on later requests and sets the request user from
            // them.
            app.UseOAuthBearerAuthentication(new OAuthBearerAuthenticationOptions());
        }
    }
}
