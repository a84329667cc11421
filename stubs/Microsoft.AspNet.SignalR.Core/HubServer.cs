// Stand-in for the SignalR server's hub dispatcher and long-polling transport (MapSignalR): negotiate,
// connect, start, poll/reconnect, send, abort and ping under /signalr, as Microsoft.AspNet.SignalR.Client
// 2.4.2 calls them; other transports are refused so the client falls back to long polling.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.Owin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Owin
{
    public static class OwinExtensions
    {
        public static IAppBuilder MapSignalR(this IAppBuilder app)
        {
            var root = new PathString("/signalr");
            return app.Use((context, next) =>
                context.Request.Path.StartsWithSegments(root, out var rest) ? HubServer.HandleAsync(context, rest.Value) : next());
        }
    }
}

namespace Microsoft.AspNet.SignalR
{
    /// <summary>One client connection: the hubs it joined, its last request and the messages waiting for its next poll.</summary>
    internal sealed class LiveConnection
    {
        private readonly object gate = new object();
        private readonly List<JToken> queue = new List<JToken>();
        private TaskCompletionSource<bool> arrived = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private long cursor;

        public string Id { get; } = Guid.NewGuid().ToString();
        public HashSet<string> Hubs { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public IRequest Request { get; set; }
        public bool Connected { get; set; }
        public int Polls;
        public DateTime LastSeen = DateTime.UtcNow;

        public void Send(JToken message)
        {
            TaskCompletionSource<bool> signal;
            lock (gate)
            {
                queue.Add(message);
                signal = arrived;
            }
            signal.TrySetResult(true);
        }

        public void Wake() => arrived.TrySetResult(true);

        /// <summary>The waiting messages, or after up to <paramref name="wait"/> whatever came meanwhile.</summary>
        public async Task<JObject> TakeAsync(TimeSpan wait)
        {
            Task signal;
            lock (gate)
            {
                if (queue.Count == 0)
                {
                    arrived = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    signal = arrived.Task;
                }
                else signal = Task.FromResult(true);
            }
            using (var timeout = new CancellationTokenSource())
            {
                await Task.WhenAny(signal, Task.Delay(wait, timeout.Token));
                timeout.Cancel();
            }
            lock (gate)
            {
                cursor += queue.Count;
                var result = new JObject { ["C"] = cursor.ToString(), ["M"] = new JArray(queue) };
                queue.Clear();
                return result;
            }
        }
    }

    internal sealed class OwinHubRequest : IRequest
    {
        public OwinHubRequest(IOwinContext context)
        {
            Url = context.Request.Uri;
            QueryString = new NameValueCollection(context.Request.Query);
            Headers = new NameValueCollection(context.Request.Headers);
            Environment = context.Environment;
            User = context.Request.User;
        }

        public Uri Url { get; }
        public NameValueCollection QueryString { get; }
        public NameValueCollection Headers { get; }
        public IDictionary<string, object> Environment { get; }
        public IPrincipal User { get; }
    }

    /// <summary>Calls made through Clients.X.Method(args): each becomes {"H","M","A"} on the chosen connections of the hub.</summary>
    internal sealed class ClientProxy : DynamicObject
    {
        private readonly string hub;
        private readonly Func<LiveConnection, bool> target;

        public ClientProxy(string hub, Func<LiveConnection, bool> target)
        {
            this.hub = hub;
            this.target = target;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            var message = new JObject
            {
                ["H"] = hub,
                ["M"] = binder.Name,
                ["A"] = JArray.FromObject(args, HubServer.Serializer),
            };
            foreach (var connection in HubServer.Connections.Values.Where(c => c.Connected && c.Hubs.Contains(hub) && target(c)))
                connection.Send(message);
            result = Task.FromResult(0);
            return true;
        }
    }

    internal sealed class HubClients : IHubCallerConnectionContext<object>
    {
        private readonly string hub;
        private readonly string caller;

        public HubClients(string hub, string callerId)
        {
            this.hub = hub;
            caller = callerId;
        }

        public object All => new ClientProxy(hub, c => true);
        public object Caller => new ClientProxy(hub, c => c.Id == caller);
        public object Others => new ClientProxy(hub, c => c.Id != caller);
        public object Client(string connectionId) => new ClientProxy(hub, c => c.Id == connectionId);
    }

    internal static class HubServer
    {
        public static readonly JsonSerializer Serializer = JsonSerializer.CreateDefault();
        public static readonly ConcurrentDictionary<string, LiveConnection> Connections = new ConcurrentDictionary<string, LiveConnection>();
        private static readonly Timer Sweeper = new Timer(_ => Sweep());

        public static async Task HandleAsync(IOwinContext context, string action)
        {
            var query = context.Request.Query;
            var configuration = GlobalHost.Configuration;
            if (action == "/negotiate")
            {
                var connection = new LiveConnection { Request = new OwinHubRequest(context) };
                // The connection token is just a random key into Connections, not the protected
                // connection id and user name that SignalR issues, so later requests are never
                // checked against the caller's identity.
                var token = Guid.NewGuid().ToString("N");
                lock (Sweeper)
                {
                    Connections[token] = connection;
                    Sweeper.Change(1000, 1000);
                }
                await WriteAsync(context, new JObject
                {
                    ["Url"] = context.Request.Path.Value.Substring(0, context.Request.Path.Value.Length - action.Length),
                    ["ConnectionToken"] = token,
                    ["ConnectionId"] = connection.Id,
                    ["KeepAliveTimeout"] = configuration.KeepAlive.HasValue ? configuration.KeepAlive.Value.TotalSeconds * 2 : (double?)null,
                    ["DisconnectTimeout"] = configuration.DisconnectTimeout.TotalSeconds,
                    ["ConnectionTimeout"] = configuration.ConnectionTimeout.TotalSeconds,
                    ["TryWebSockets"] = false,
                    ["ProtocolVersion"] = query["clientProtocol"] ?? "1.5",
                    ["TransportConnectTimeout"] = 5.0,
                    ["LongPollDelay"] = 0.0,
                });
                return;
            }
            if (action == "/ping")
            {
                await WriteAsync(context, new JObject { ["Response"] = "pong" });
                return;
            }

            var tokenValue = query["connectionToken"];
            if (tokenValue == null || !Connections.TryGetValue(tokenValue, out var live))
            {
                context.Response.StatusCode = 404;
                return;
            }
            live.LastSeen = DateTime.UtcNow;
            switch (action)
            {
                case "/connect":
                    if (query["transport"] != "longPolling")
                    {
                        context.Response.StatusCode = 400;
                        return;
                    }
                    foreach (var hub in JArray.Parse(query["connectionData"] ?? "[]"))
                        live.Hubs.Add((string)(hub["Name"] ?? hub["name"]));
                    live.Request = new OwinHubRequest(context);
                    live.Connected = true;
                    foreach (var hub in live.Hubs.ToList())
                        await RunAsync(hub, live, live.Request, h => h.OnConnected());
                    await WriteAsync(context, new JObject { ["C"] = "0", ["S"] = 1, ["M"] = new JArray() });
                    return;
                case "/start":
                    await WriteAsync(context, new JObject { ["Response"] = "started" });
                    return;
                case "/poll":
                // A reconnect is served exactly like a poll, so hubs never get OnReconnected,
                // which SignalR raises on this request.
                case "/reconnect":
                    Interlocked.Increment(ref live.Polls);
                    try
                    {
                        await WriteAsync(context, await live.TakeAsync(configuration.ConnectionTimeout));
                    }
                    finally
                    {
                        live.LastSeen = DateTime.UtcNow;
                        Interlocked.Decrement(ref live.Polls);
                    }
                    return;
                case "/send":
                    var form = await context.Request.ReadFormAsync();
                    await WriteAsync(context, await InvokeAsync(JObject.Parse(form["data"]), live, new OwinHubRequest(context)));
                    return;
                case "/abort":
                    await DisconnectAsync(tokenValue, new OwinHubRequest(context), true);
                    context.Response.ContentLength = 0;
                    return;
                default:
                    context.Response.StatusCode = 404;
                    return;
            }
        }

        /// <summary>Runs {"H":hub,"M":method,"A":[args],"I":id} on a new hub instance; answers {"I":id,"R":result} or {"I":id,"E":error}.</summary>
        private static async Task<JObject> InvokeAsync(JObject call, LiveConnection connection, IRequest request)
        {
            var answer = new JObject { ["I"] = call["I"] };
            try
            {
                var hubName = (string)call["H"];
                var arguments = (JArray)call["A"] ?? new JArray();
                // Only the method name and the argument count are matched; a [HubMethodName]
                // attribute is not honoured as it is in SignalR.
                var method = FindHub(hubName)?.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => string.Equals(m.Name, (string)call["M"], StringComparison.OrdinalIgnoreCase)
                        && m.GetParameters().Length == arguments.Count
                        && m.GetBaseDefinition().DeclaringType != typeof(Hub) && m.DeclaringType != typeof(object));
                if (method == null) throw new MissingMethodException("'" + call["M"] + "' method could not be resolved on hub '" + hubName + "'.");

                object result = null;
                await RunAsync(hubName, connection, request, async hub =>
                {
                    var parameters = method.GetParameters();
                    var values = parameters.Select((p, i) => arguments[i].ToObject(p.ParameterType, Serializer)).ToArray();
                    object returned;
                    try
                    {
                        returned = method.Invoke(hub, values);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw e.InnerException;
                    }
                    if (returned is Task task)
                    {
                        await task;
                        returned = method.ReturnType.IsGenericType ? method.ReturnType.GetProperty("Result").GetValue(task) : null;
                    }
                    result = returned;
                });
                if (method.ReturnType != typeof(void) && method.ReturnType != typeof(Task))
                    answer["R"] = result == null ? JValue.CreateNull() : JToken.FromObject(result, Serializer);
            }
            catch (Exception e)
            {
                // The exception message always goes back to the client, whereas SignalR sends a
                // generic error unless EnableDetailedErrors is set or the exception is a
                // HubException.
                answer["E"] = e.Message;
            }
            return answer;
        }

        private static async Task RunAsync(string hubName, LiveConnection connection, IRequest request, Func<Hub, Task> action)
        {
            var type = FindHub(hubName);
            if (type == null) return;
            using (var hub = (Hub)Activator.CreateInstance(type))
            {
                hub.Context = new HubCallerContext(request, connection.Id);
                hub.Clients = new HubClients(hubName, connection.Id);
                await action(hub);
            }
        }

        /// <summary>
        /// Hubs are found by class name alone, so a [HubName] attribute is ignored here, unlike in
        /// SignalR.
        /// </summary>
        private static Type FindHub(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => typeof(Hub).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));

        private static async Task DisconnectAsync(string token, IRequest request, bool stopCalled)
        {
            if (!Connections.TryRemove(token, out var connection)) return;
            connection.Wake();
            if (!connection.Connected) return;
            foreach (var hub in connection.Hubs.ToList())
                await RunAsync(hub, connection, request ?? connection.Request, h => h.OnDisconnected(stopCalled));
        }

        /// <summary>Drops connections that have not polled within the disconnect timeout; idles while there are none.</summary>
        private static void Sweep()
        {
            lock (Sweeper)
                if (Connections.IsEmpty) Sweeper.Change(Timeout.Infinite, Timeout.Infinite);
            var limit = DateTime.UtcNow - GlobalHost.Configuration.DisconnectTimeout;
            foreach (var pair in Connections.Where(p => p.Value.Polls == 0 && p.Value.LastSeen < limit).ToList())
                DisconnectAsync(pair.Key, null, false).ContinueWith(t => Console.WriteLine("Hub disconnect failed: " + t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        private static Task WriteAsync(IOwinContext context, JObject body)
        {
            context.Response.ContentType = "application/json; charset=UTF-8";
            context.Response.AppendHeader("Cache-Control", "no-cache");
            return context.Response.WriteAsync(body.ToString(Formatting.None));
        }
    }
}
