using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Grassland.Business;
using Grassland.Client;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using GarbeZo.Common;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace GarbeZo.Client.Tests
{
    public class ERPClientTests
    {
        // Mono finds the endpoint's contract by scanning the loaded assemblies in load order, and the
        // scan stops at one holding WPF types: load the channel's assembly first.
        static ERPClientTests() => typeof(Grassland.GrSystem.Common.ISystemExtendedServiceChannel).ToString();

        /// <summary>
        /// The goods received note service of the server's container, to which its extended service hands
        /// the calls: receives note 1, fails on any other.
        /// </summary>
        public class GoodsReceivedNotes : IExtraGoodReceivedNoteService
        {
            public GoodsReceivedNote Received(int goodsReceivedNoteId) =>
                goodsReceivedNoteId == 1 ? new GoodsReceivedNote { Id = 1, Status = GoodsReceivedNoteStatus.Received } : throw new InvalidOperationException("no such note");

            public GoodsReceivedNote PrepareGoodsReceivedNote(int purchaseOrderId) => throw new NotSupportedException();
        }

        [Fact]
        public void GoodsReceivedNoteProxy_ReceivesThroughTheExtendedServiceAndGivesNullOnAFailure()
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
            container.RegisterInstance<IExtraGoodReceivedNoteService>(new GoodsReceivedNotes());

            // The program serves its channels through UnityServiceHost (Mono's net.tcp listener loses a
            // connection after a closed one under a plain ServiceHost).
            using (var host = new Grassland.Host.UnityServiceHost(typeof(Grassland.Host.SystemExtendedService)) { Container = container })
            {
                host.AddServiceEndpoint(typeof(Grassland.Host.ISystemExtendedService), new NetTcpBinding(SecurityMode.None), $"net.tcp://127.0.0.1:{port}/Extended");
                host.Open();
                var proxy = container.Resolve<GoodsReceivedNoteProxy>();

                Assert.Equal(GoodsReceivedNoteStatus.Received, proxy.Received(1).Status);
                Assert.Null(proxy.Received(2));
            }
        }
    }
}
