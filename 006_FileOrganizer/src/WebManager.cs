using System;
using System.IO;
using System.Web;
using System.Reflection;
using System.Windows;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Owin.Hosting;
using Microsoft.Practices.Unity;
using Grassland.Foundation;

using FileOrganizer;

namespace FileOrganizer
{
    public class WebManager
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        private IDisposable webApp { get; set; }


        public void Start()
        {
            var firewallHelper = Container.Resolve<IRuntimeStorage>();
            var port = firewallHelper.GetConfiguration<int>("PortNumber");

            string baseAddress = @"http://*:" + port.ToString() + "/";

            // The server starts only when an App folder sits next to the running assembly;
            // otherwise nothing is hosted and webApp stays null.
            if (Directory.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "App")))
            {
                webApp = WebApp.Start<StartUp>(url: baseAddress);
            }
        }
    }
}
