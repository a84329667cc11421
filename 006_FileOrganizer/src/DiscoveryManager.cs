using FileOrganizer.Common;
using Grassland.Foundation;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Unity;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace FileOrganizer
{
    /// <summary>
    /// Finds peers on the LAN: announces this machine by UDP broadcast on the web port and, on hearing
    /// another machine's announcement, opens a live connection to its hub.
    /// </summary>
    public class DiscoveryManager
    {
        private const string Announcement = "Norrilor:";
        private UdpClient listener;

        [Dependency]
        public ConnectionManager ConnectionManager { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        private int port => ConfigurationManager.Set<NorrilorConfiguration>().Get(x => x.PortNumber);

        public void Start()
        {
            try
            {
                listener = new UdpClient(new IPEndPoint(IPAddress.Any, port)) { EnableBroadcast = true };
                listener.BeginReceive(received, null);
            }
            catch (SocketException e)
            {
                Logger.Write("Discovery not started: " + e.Message, LoggerCategory.Discovery.ToString(), 0, 0, TraceEventType.Warning);
            }
        }

        public void Broadcast()
        {
            using (var sender = new UdpClient { EnableBroadcast = true })
            {
                var message = Encoding.UTF8.GetBytes(Announcement + Environment.MachineName);
                try
                {
                    sender.Send(message, message.Length, new IPEndPoint(IPAddress.Broadcast, port));
                }
                catch (SocketException e)
                {
                    Logger.Write("Discovery broadcast failed: " + e.Message, LoggerCategory.Discovery.ToString(), 0, 0, TraceEventType.Warning);
                }
            }
        }

        private void received(IAsyncResult result)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            byte[] message;
            try
            {
                message = listener.EndReceive(result, ref from);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            var text = Encoding.UTF8.GetString(message);
            var local = Dns.GetHostAddresses(Dns.GetHostName());
            if (text.StartsWith(Announcement) && text.Substring(Announcement.Length) != Environment.MachineName
                && !IPAddress.IsLoopback(from.Address) && !local.Contains(from.Address))
                ConnectionManager.CreateLiveConnection(from.Address.ToString());
            listener.BeginReceive(received, null);
        }
    }
}
