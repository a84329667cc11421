/*
 * Hosts the Web API inside a Prism module. Initialize returns at once after queuing a background
 * task. That task picks the port, registers the "Web" security guard, and starts the OWIN host
 * only when an App folder sits beside the executing assembly. Startup failures are logged rather
 * than thrown. The host handle is assigned on that task and released by Dispose.
 */
using Microsoft.Practices.Prism.Modularity;
using System;
using System.Web.Http;
using System.Web;
using System.Web.Http.Controllers;
using Microsoft.Practices.Unity;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Grassland.Security;
using Grassland.Foundation;
using Microsoft.Owin.Hosting;
using Microsoft.Owin.Cors;
using Microsoft.Owin.Security.OAuth;
using System.IO;
using System.Reflection;
using Owin;

namespace Enterprise.AppServer
{
    public class WebModule : IModule, IDisposable
    {
        /// <summary>
        /// Filled by Unity property injection when the module is resolved; both properties are read
        /// on the background task.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IRuntimeStorage RuntimeStorage { get; set; }

        private IDisposable webApp;

        #region IModule Members

        public void Initialize()
        {
            Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write("Start Web Module", "Performance");
            Task.Factory.StartNew(() =>
            {
                int port = 11995;
                int configuredPort = RuntimeStorage.GetConfiguration<int>("PortNumber");
                if (configuredPort != 0)
                {
                    port = configuredPort;
                }

                // The * host binds every host name on the chosen port.
                string uri = "http://*:" + port + "/";
                // A named registration with a per-resolve lifetime shares one guard within a
                // single resolve call and creates a new one for the next call.
                Container.RegisterType<IGrasslandSecurityGuard, GrasslandSecurityGuard>("Web", new PerResolveLifetimeManager());
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write("App Path:" + Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "App"), "Performance");
                // Without the App folder the host is never started and webApp stays null.
                if (Directory.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "App")) == true)
                {
                    try
                    {
                        // The handle is kept so that Dispose can stop the listener.
                        webApp = WebApp.Start<StartUp>(uri);
                        Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write("Web started on port: " + uri, "Performance");
                    }
                    catch (Exception webEx)
                    {
                        // The exception is only logged, because Initialize has already returned to
                        // its caller.
                        Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write("Web started failed: " + webEx.ToString(), "Performance");
                    }
                }
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write("Finished Web Module Task", "Performance");
            });
            // This is usually logged before the background task finishes, since StartNew does not
            // wait for it.
            Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write("End Web Module", "Performance");
        }
        #endregion


        #region IDisposable Members

        public void Dispose()
        {
            // webApp is null when the folder was missing, startup failed, or the task has not
            // assigned it yet.
            if (webApp != null)
            {
                webApp.Dispose();
            }
        }

        #endregion
    }
}
