using FileOrganizer.Domains.DTO;
using Microsoft.AspNet.SignalR;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;

namespace FileOrganizer
{
    /// <summary>
    /// The peers connected to this machine's NorrilorHub (keyed by machine name and address) and this
    /// machine's live connections back to their hubs, over which their pushes arrive.
    /// </summary>
    public class ConnectionManager
    {
        [Dependency]
        public IEventAggregator EventService { get; set; }

        [Dependency]
        public PushManager PushManager { get; set; }

        public ConnectionMapping<Tuple<string, string>> Connections { get; } = new ConnectionMapping<Tuple<string, string>>();

        public Dictionary<string, NorrilorConnection> LiveConnections { get; } = new Dictionary<string, NorrilorConnection>();

        /// <summary>
        /// Connects to the hub of the peer at <paramref name="address"/>; what it pushes is received.
        /// </summary>
        public void CreateLiveConnection(string address)
        {
            lock (LiveConnections)
            {
                if (LiveConnections.ContainsKey(address)) return;
                var connection = new NorrilorConnection(address);
                connection.PushReceived += item => PushManager.Received(item);
                LiveConnections.Add(address, connection);
            }
            EventService.GetEvent<LiveConnectionChangeEvent>().Publish(address);
        }

        public void RemoveLiveConnection(string address)
        {
            lock (LiveConnections)
            {
                if (!LiveConnections.Remove(address)) return;
            }
            EventService.GetEvent<LiveConnectionChangeEvent>().Publish(address);
        }

        /// <summary>
        /// Sends the item to every hub connection of the peer.
        /// </summary>
        public void PushTo(ConnectionDTO connection, PushItem item)
        {
            var clients = GlobalHost.ConnectionManager.GetHubContext<NorrilorHub>().Clients;
            foreach (var id in Connections.GetConnections(Tuple.Create(connection.UserName, connection.Address)))
                clients.Client(id).Push(item);
        }
    }
}
