// Stand-in for the SignalR server's hub API (Microsoft.AspNet.SignalR, .Hubs, .Configuration,
// .Infrastructure): Hub with its caller context and Clients, GlobalHost with its settings and hub contexts.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Principal;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Configuration;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Infrastructure;

namespace Microsoft.AspNet.SignalR
{
    /// <summary>A hub: one instance per call or connection event, made with its public parameterless constructor.</summary>
    public abstract class Hub : IDisposable
    {
        public IHubCallerConnectionContext<dynamic> Clients { get; set; }
        public HubCallerContext Context { get; set; }

        public virtual Task OnConnected() => Task.FromResult(0);
        public virtual Task OnReconnected() => Task.FromResult(0);
        public virtual Task OnDisconnected(bool stopCalled) => Task.FromResult(0);

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose() => Dispose(true);
    }

    /// <summary>The HTTP request of a connection event or hub call.</summary>
    public interface IRequest
    {
        Uri Url { get; }
        NameValueCollection QueryString { get; }
        NameValueCollection Headers { get; }
        IDictionary<string, object> Environment { get; }
        IPrincipal User { get; }
    }

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
    }

    public static class GlobalHost
    {
        public static IConfigurationManager Configuration { get; } = new ServerConfiguration();
        public static IConnectionManager ConnectionManager { get; } = new HubContexts();

        private sealed class ServerConfiguration : IConfigurationManager
        {
            public TimeSpan DisconnectTimeout { get; set; } = TimeSpan.FromSeconds(30);
            public TimeSpan? KeepAlive { get; set; } = TimeSpan.FromSeconds(10);
            public TimeSpan ConnectionTimeout { get; set; } = TimeSpan.FromSeconds(110);
        }

        private sealed class HubContexts : IConnectionManager
        {
            public IHubContext GetHubContext<T>() where T : Hub => GetHubContext(typeof(T).Name);
            public IHubContext GetHubContext(string hubName) => new HubContext(hubName);
        }

        private sealed class HubContext : IHubContext
        {
            public HubContext(string hubName)
            {
                Clients = new HubClients(hubName, null);
            }

            public IHubConnectionContext<dynamic> Clients { get; }
        }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    public class HubCallerContext
    {
        public HubCallerContext(IRequest request, string connectionId)
        {
            Request = request;
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; }
        public IRequest Request { get; }
        public NameValueCollection QueryString => Request.QueryString;
        public NameValueCollection Headers => Request.Headers;
        public IPrincipal User => Request.User;
    }

    /// <summary>Who a call goes to; members are called dynamically (Clients.All.Notify(x)) and return a Task.</summary>
    public interface IHubConnectionContext<T>
    {
        T All { get; }
        T Client(string connectionId);
    }

    public interface IHubCallerConnectionContext<T> : IHubConnectionContext<T>
    {
        T Caller { get; }
        T Others { get; }
    }
}

namespace Microsoft.AspNet.SignalR.Configuration
{
    public interface IConfigurationManager
    {
        /// <summary>How long a connection may go without polling before it counts as disconnected.</summary>
        TimeSpan DisconnectTimeout { get; set; }
        TimeSpan? KeepAlive { get; set; }
        /// <summary>How long a poll is held open when there is nothing to send.</summary>
        TimeSpan ConnectionTimeout { get; set; }
    }
}

namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : Hub;
        IHubContext GetHubContext(string hubName);
    }
}
