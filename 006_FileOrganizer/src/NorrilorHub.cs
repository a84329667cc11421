/*
 * Tracks SignalR clients by user and remote IP. Each key can hold several connection ids; a live
 * connection for the IP is created on the first id and removed after the last. Every tracked
 * connect or disconnect publishes an empty ConnectionDTO refresh event. The hub also relays cursor
 * moves and clicks from one client to all the others.
 */
using FileOrganizer.Domains.DTO;
using Grassland.Infrastructure.Event;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
namespace FileOrganizer
{
    public class NorrilorHub : Hub
    {
        public ConnectionManager ConnectionManager { get; set; }

        [Dependency]
        public IEventAggregator EventService { get; set; }

        public NorrilorHub()
        {
            // SignalR makes a new hub instance for each call, so the shared ConnectionManager and
            // event aggregator are fetched from the service locator every time.
            ConnectionManager = ServiceLocator.Current.GetInstance<ConnectionManager>();
            EventService = ServiceLocator.Current.GetInstance<IEventAggregator>();
            

        }

        public void NotifyConnection()
        {
            Clients.All.Connected();

        }
        public void CursorMoved(int x, int y)
        {

            Clients.Others.CursorMoved(x, y);
        }

        public void CursorClick()
        {
            Clients.Others.CursorClick();
        }
        public override Task OnDisconnected(bool stopCalled)
        {
            var ip = Context.Request.Environment["server.RemoteIpAddress"].ToString();

            // Connections without a user query value are neither tracked nor announced.
            if (Context.QueryString["user"] != null)
            {
                var user = Context.QueryString["user"].ToString();
                var info = new Tuple<string, string>(user, ip);

                // This connection is taken off first, and the live connection is removed only when
                // no connection for the key is still listed, so it goes on the last disconnect.
                ConnectionManager.Connections.Remove(info, Context.ConnectionId);
                if (!ConnectionManager.Connections.GetConnections(info).Any())
                {
                    ConnectionManager.RemoveLiveConnection(info.Item2);

                }

                EventService.GetEvent<RefreshEvent<ConnectionDTO>>().Publish(new ConnectionDTO());
            }

            return base.OnDisconnected(stopCalled);
        }
        public override Task OnConnected()
        {

            var ip = Context.Request.Environment["server.RemoteIpAddress"].ToString();


            if (Context.QueryString["user"] != null)
            {
                var user = Context.QueryString["user"].ToString();
                var info = new Tuple<string, string>(user, ip);

     
                // Checking before Add means only the first connection for a key creates the live
                // connection: two connections from the same machine and IP create it once, and the
                // second only adds its id.
                if (!ConnectionManager.Connections.GetConnections(info).Any())
                {
                    ConnectionManager.CreateLiveConnection(info.Item2);
                }

                ConnectionManager.Connections.Add(info, Context.ConnectionId);
                EventService.GetEvent<RefreshEvent<ConnectionDTO>>().Publish(new ConnectionDTO());
            }

            return base.OnConnected();
        }
    }
}
