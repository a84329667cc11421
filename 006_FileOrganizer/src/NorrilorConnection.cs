/*
 * Wraps one remote Norrilor server. The address constructor opens a SignalR hub connection, stamps
 * each incoming push with the server address, raises it through PushReceived, and marks the
 * connection offline once it disconnects. The other constructor only builds a RemoteServerProxy
 * and opens no hub connection.
 */
using FileOrganizer.Domains.DTO;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Transports;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;

namespace FileOrganizer
{
    public class NorrilorConnection
    {
        public NorrilorConnection(string address)
        {
            var querystringData = new Dictionary<string, string>
            {
                {"user", Environment.MachineName}
            };

            // The machine name goes in the user query value, which the hub reads to track this
            // connection; the port is fixed at 11990.
            var hubConnection = new HubConnection(string.Format("http://{0}:11990/",address), querystringData);

            var myHub = hubConnection.CreateHubProxy("NorrilorHub");
            myHub.On("notifyConnection", () =>
            {

                Console.WriteLine("Connected");
            });
            myHub.On<PushItem>("Push", x => { 
                x.OriginAddress=address;
                OnPushReceived(x);}
            );
            // This is a process-wide static setting, so it changes the connection limit for every
            // HTTP endpoint in the process.
            System.Net.ServicePointManager.DefaultConnectionLimit = 10;
            hubConnection.TransportConnectTimeout = new TimeSpan(0, 0, 20);
            // Start is not awaited, so the constructor returns before the connection is up.
            hubConnection.Start().ContinueWith(x =>
            {

            });
            hubConnection.StateChanged += new Action<Microsoft.AspNet.SignalR.Client.StateChange>(hubConnection_StateChanged);
            Name = address;
        }

        private void hubConnection_StateChanged(StateChange state)
        {
            // Only a disconnect changes Status; no other state change here sets it.
            if (state.NewState==ConnectionState.Disconnected)
            {
                this.Status = Status.Offline;
            }
        }

        public NorrilorConnection(string address, string userName, string password)
        {
            Proxy = new RemoteServerProxy(address);
        }
        public NorrilorConnectionType Type { get; set; }
        public RemoteServerProxy Proxy { get; set; }

        public Status Status { get; set; }

        public string Name { get; set; }

        public event Action<PushItem> PushReceived;
        public virtual void OnPushReceived(PushItem item)
        {
            if (PushReceived != null)
                PushReceived(item);
        }
    }

   
}
