using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Grassland.Business;
using Grassland.Client;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.MRP.Common;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace Grassland.MRP.Client.Tests
{
    public class MRPClientTests
    {
        /// <summary>
        /// The work sheet service of the server's container (028's on a server), to which its extended
        /// service hands the call: approves sheet 1, fails on any other.
        /// </summary>
        public class WorkSheets : Grassland.Services.ServiceBase<WorkSheet>, IWorkSheetService
        {
            public WorkSheet WorkSheetApproved(int workSheetId) =>
                workSheetId == 1 ? new WorkSheet { Id = 1, Status = WorkSheetStatus.Confirmed } : throw new InvalidOperationException("no such sheet");
        }

        [Fact]
        public void WorkSheetProxy_ApprovesThroughTheExtendedServiceAndPassesAFailureOn()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var settings = new GrasslandLocalSettingsManager { ServerAddress = "127.0.0.1:" + port };
            var container = new UnityContainer();
            container.RegisterInstance<ILocalSettingsManager>(settings);
            container.RegisterInstance<IGrasslandSecurityGuard>(new GrasslandClientSecurityGuard(settings));
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance(new ExceptionManager());
            container.RegisterInstance<IWorkSheetService>(new WorkSheets());

            // The program serves its channels through UnityServiceHost (Mono's net.tcp listener loses a
            // connection after a closed one under a plain ServiceHost).
            using (var host = new Grassland.Host.UnityServiceHost(typeof(Grassland.Host.SystemExtendedService)) { Container = container })
            {
                host.AddServiceEndpoint(typeof(Grassland.Host.ISystemExtendedService), new NetTcpBinding(SecurityMode.None), $"net.tcp://127.0.0.1:{port}/Extended");
                host.Open();
                var proxy = container.Resolve<WorkSheetProxy>();

                Assert.Equal(WorkSheetStatus.Confirmed, proxy.WorkSheetApproved(1).Status);
                Assert.Throws<FaultException>(() => proxy.WorkSheetApproved(2));
            }
        }
    }
}
