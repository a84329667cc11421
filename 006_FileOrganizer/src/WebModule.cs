/*
 * Hosts the module's web front end. Initialize first navigates the shell to the dashboard view,
 * then starts the self-hosted OWIN server in background tasks so startup does not wait on it. The
 * listening port is read from configuration, and a per-resolve "Web" security guard is registered
 * before the server is started. The server is started only when an App folder sits beside the
 * executing assembly, and the resulting handle is kept in WebApplication. WebRequestUpdateEvent is
 * a Prism event carrying a string payload.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using Microsoft.Owin.Hosting;
using System;
using System.Threading.Tasks;
using Grassland.Infrastructure.Navigation;
using FileOrganizer;
using Grassland.Foundation;
using Grassland.Security;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Grassland.Applications;

namespace FileOrganizer{
    public class WebModule: IModule{
        
        private IDisposable webApp;

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        [Dependency]
        public GrasslandNavigationService GrasslandNavigationService { get; set; }

        [Dependency]
        public WebAccessMonitor WebAccessMonitor { get; set; }

        [Dependency]
        public IRuntimeStorage RuntimeStorage { get; set; }
        

        public IDisposable WebApplication { get; set; }

        public void Initialize()
        {
             GrasslandNavigationService.RequestNavigate(typeof(FileOrganizer.DashBoardV),null);
            // The outer try/catch logs failures raised while queuing the inner task; the listener
            // itself is configured and started inside the nested task.
            var taskFactory = Task.Factory.StartNew(() => {
                try {
                    Logger.Write("Start Web", "Performance", 0, 0, TraceEventType.Error);
                    Task.Factory.StartNew(()=>{

                            var PortNumber = Container.Resolve<IConfigurationManager>().Set<FileOrganizer.Common.NorrilorConfiguration>().Get(x => x.PortNumber);
                            string baseAddress = "http://*:"+ PortNumber +"/";
                            Logger.Write("Start Web Url: "+ baseAddress, "Performance", 0, 0, TraceEventType.Error);
                            // The guard is registered under the name Web with a per-resolve
                            // lifetime, so each resolution of that name gets a new instance.
                            Container.RegisterType<IGrasslandSecurityGuard, GrasslandSecurityGuard>("Web", new PerResolveLifetimeManager());
                            if (Directory.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "App")))
                                WebApplication = WebApp.Start<StartUp>(url: baseAddress);
                    });
                } catch (Exception ex) {
                    Logger.Write(ex.Message, "Performance", 0, 0, TraceEventType.Error);
                }
            });
        }

        /// <summary>
        /// Disposes the webApp handle only when it is non-null.
        /// </summary>
        public void Dispose(){
            if (webApp != null)
            {
                webApp.Dispose();
            }
        }

    }

    public class WebRequestUpdateEvent:CompositePresentationEvent<string>{

    }
}
