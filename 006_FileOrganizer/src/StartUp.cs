/*
 * Builds the OWIN pipeline of the self-hosted web server, with middleware running in the order
 * registered. That order is a request logger that can stop requests, permissive CORS, an OAuth
 * token endpoint with bearer checks, static files from the App folder beside the executable, Web
 * API limited to this assembly's controllers, and SignalR. Web API resolves its controllers and
 * their dependencies from the shared Unity container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http.Headers;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Microsoft.AspNet.SignalR;
using Microsoft.Owin;
using Microsoft.Owin.Cors;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.Hosting;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.OAuth;
using Microsoft.Owin.StaticFiles;
using Microsoft.Owin.StaticFiles.ContentTypes;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Owin;

namespace FileOrganizer
{
    public class StartUp
    {
        /// <summary>
        /// Adds content types for these extensions so the static file middleware serves them, since
        /// it refuses files whose extension has no known type.
        /// </summary>
        public class APKContentTypeProvider : FileExtensionContentTypeProvider
        {
            public APKContentTypeProvider()
            {
                this.Mappings.Add(".exe", "application/octet-stream");
                this.Mappings.Add(".apk", "application/octet-stream");
                this.Mappings.Add(".srt", "application/x-subrip");
                this.Mappings.Add(".vtt", "text/vtt");
            }
        }

        public void Configuration(IAppBuilder appBuilder)
        {
            var webAccessMonitor = ServiceLocator.Current.GetInstance<WebAccessMonitor>();

            // When webAccessMonitor.Process is false the request goes no further, so the logged
            // status is whatever default the response holds. The monitor is read on every request,
            // so it can be switched while running.
            appBuilder.Use(async (env, next) =>
            {
                Console.WriteLine("Http method: " + env.Request.Method +
                                  ", path: " + env.Request.Path);
                if (webAccessMonitor.Process)
                {
                    await next();
                }

                Console.WriteLine("Response code: " + env.Response.StatusCode);

            });

            var baseDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var fileSystem = Path.Combine(baseDirectory, "App");

            var options = new FileServerOptions { FileSystem = new PhysicalFileSystem(fileSystem) };

            // CORS and OAuth are registered before the file server and Web API, so preflights and
            // tokens are handled before those components see the request.
            appBuilder.UseCors(CorsOptions.AllowAll);
            ConfigureOAuth(appBuilder);

            options.StaticFileOptions.ContentTypeProvider = new APKContentTypeProvider();
            appBuilder.UseFileServer(options);

            // Configure Web API for self-host. 
            var config = new HttpConfiguration();
            // Adding text/html lets browsers that ask for HTML receive JSON.
            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));

            // Property names go out in camel case, and objects referenced more than once are
            // written in full without $id or $ref markers.
            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            config.Formatters.JsonFormatter.SerializerSettings.PreserveReferencesHandling = PreserveReferencesHandling.None;
            config.DependencyResolver = new UnityResolver(ServiceLocator.Current.GetInstance<IUnityContainer>());
            config.Services.Replace(typeof(IAssembliesResolver), new OwnAssembliesResolver());

            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            // Failures while setting the SignalR timeouts are swallowed, so startup carries on
            // with the defaults.
            try
            {
                GlobalHost.Configuration.DisconnectTimeout = TimeSpan.FromSeconds(15);

                GlobalHost.Configuration.KeepAlive = TimeSpan.FromSeconds(5.0);
            }
            catch
            {

            }

            appBuilder.UseWebApi(config);
            appBuilder.MapSignalR();
            // EnsureInitialized runs after routes and the resolver are set, so configuration
            // errors surface at startup rather than on the first request.
            config.EnsureInitialized();
        }

        /// <summary>
        /// The controllers of this assembly only: the enterprise application server's web host runs
        /// in the same program, with controllers of the same names (Transfer).
        /// </summary>
        public class OwnAssembliesResolver : IAssembliesResolver
        {
            public ICollection<Assembly> GetAssemblies()
            {
                return new[] { typeof(StartUp).Assembly };
            }
        }

        /// <summary>
        /// Configures the o auth.
        /// </summary>
        /// <param name="app">The app.</param>
        public void ConfigureOAuth(IAppBuilder app)
        {
            // Tokens are issued at /token over plain HTTP as well, stay valid for 14 days, and are
            // granted by the provider resolved from Unity.
            var OAuthServerOptions = new OAuthAuthorizationServerOptions
            {
                AllowInsecureHttp = true,
                TokenEndpointPath = new PathString("/token"),
                AccessTokenExpireTimeSpan = TimeSpan.FromDays(14),
                Provider = ServiceLocator.Current.GetInstance<IUnityContainer>().Resolve<GrasslandOAuthAuthorizationServerProvider>()
            };

            app.UseOAuthAuthorizationServer(OAuthServerOptions);
            app.UseOAuthBearerAuthentication(new OAuthBearerAuthenticationOptions());
        }
    }
}
