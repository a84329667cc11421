using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Grassland.Host
{
    /// <summary>
    /// Lets several hosts answer on one net.tcp port, as the clients call them (one server address,
    /// one path per service). Mono's net.tcp transport gives each host a listener of its own, so an
    /// endpoint there listens (listenUri) on a port of its own; the shared port, the one its address
    /// names, is listened on here, and each connection is handed to the listener of the endpoint whose
    /// path its preamble's via names.
    /// </summary>
    public static class SharedPort
    {
        private static readonly Dictionary<int, TcpListener> listeners = new Dictionary<int, TcpListener>();
        private static readonly Dictionary<int, Dictionary<string, Uri>> routes = new Dictionary<int, Dictionary<string, Uri>>();

        public static void Add(Uri address, Uri listenUri)
        {
            lock (routes)
            {
                if (!routes.ContainsKey(address.Port))
                {
                    var listener = new TcpListener(Dns.GetHostAddresses(address.Host).First(), address.Port);
                    listener.Start();
                    listeners[address.Port] = listener;
                    routes[address.Port] = new Dictionary<string, Uri>(StringComparer.OrdinalIgnoreCase);
                    new Thread(() => accept(listener, routes[address.Port])) { IsBackground = true }.Start();
                }
                routes[address.Port][address.AbsolutePath] = listenUri;
            }
        }

        public static void Remove(Uri address)
        {
            lock (routes)
            {
                if (!routes.ContainsKey(address.Port) || !routes[address.Port].Remove(address.AbsolutePath) || routes[address.Port].Count > 0)
                    return;
                listeners[address.Port].Stop();
                listeners.Remove(address.Port);
                routes.Remove(address.Port);
            }
        }

        private static void accept(TcpListener listener, Dictionary<string, Uri> paths)
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => route(client, paths)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Stopped: the last host on the port closed.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// The preamble (.NET Message Framing) starts with the version record (3 bytes), the mode
        /// record (2 bytes) and the via record: 0x02, the via's length (7 bits a byte, low first), the
        /// via in UTF-8. What was read goes on to the endpoint's listener first.
        /// </summary>
        private static void route(TcpClient client, Dictionary<string, Uri> paths)
        {
            using (client)
            {
                var incoming = client.GetStream();
                var preamble = new MemoryStream();
                int length = 0, shift = 0, next;
                for (var i = 0; i < 6; i++)
                    preamble.WriteByte((byte)incoming.ReadByte());
                do
                {
                    next = incoming.ReadByte();
                    if (next < 0)
                        return;
                    preamble.WriteByte((byte)next);
                    length |= (next & 0x7F) << shift;
                    shift += 7;
                }
                while ((next & 0x80) != 0);
                var via = new byte[length];
                for (var read = 0; read < length;)
                {
                    var count = incoming.Read(via, read, length - read);
                    if (count == 0)
                        return;
                    read += count;
                }
                preamble.Write(via, 0, length);

                Uri target;
                lock (routes)
                {
                    if (!paths.TryGetValue(new Uri(Encoding.UTF8.GetString(via)).AbsolutePath, out target))
                        return;
                }

                using (var server = new TcpClient(target.Host, target.Port))
                {
                    var outgoing = server.GetStream();
                    outgoing.Write(preamble.ToArray(), 0, (int)preamble.Length);
                    var back = new Thread(() => pump(outgoing, incoming, client.Client)) { IsBackground = true };
                    back.Start();
                    pump(incoming, outgoing, server.Client);
                    back.Join();
                }
            }
        }

        /// <summary>Copies until the source ends, then ends the sending side of the other socket.</summary>
        private static void pump(Stream source, Stream destination, Socket destinationSocket)
        {
            try
            {
                source.CopyTo(destination);
                destinationSocket.Shutdown(SocketShutdown.Send);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException)
            {
            }
        }
    }
}
