// Stand-in for Microsoft.Owin: the request context (IOwinContext, OwinContext, request, response, PathString)
// over one HttpListener exchange.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        OwinRequest Request { get; }
        OwinResponse Response { get; }
        IDictionary<string, object> Environment { get; }
        T Get<T>(string key);
        IOwinContext Set<T>(string key, T value);
    }

    public class OwinContext : IOwinContext
    {
        internal OwinContext(HttpListenerContext context)
        {
            // Only these keys are set; the standard OWIN keys such as owin.RequestMethod,
            // owin.RequestHeaders or owin.RequestPathBase are absent, so Get<T> on them gives
            // default here, unlike a real OWIN host.
            Environment = new Dictionary<string, object>
            {
                ["owin.RequestPath"] = Uri.UnescapeDataString(context.Request.Url.AbsolutePath),
                ["server.RemoteIpAddress"] = context.Request.RemoteEndPoint.Address.ToString(),
                ["server.RemotePort"] = context.Request.RemoteEndPoint.Port.ToString(),
                ["server.LocalIpAddress"] = context.Request.LocalEndPoint.Address.ToString(),
                ["server.LocalPort"] = context.Request.LocalEndPoint.Port.ToString(),
            };
            Request = new OwinRequest(context.Request, Environment);
            Response = new OwinResponse(context.Response);
        }

        public OwinRequest Request { get; }
        public OwinResponse Response { get; }
        public IDictionary<string, object> Environment { get; }

        public T Get<T>(string key) => Environment.TryGetValue(key, out var value) ? (T)value : default(T);

        public IOwinContext Set<T>(string key, T value)
        {
            Environment[key] = value;
            return this;
        }
    }

    public class OwinRequest
    {
        private readonly HttpListenerRequest request;
        private readonly IDictionary<string, object> environment;
        private NameValueCollection form;

        internal OwinRequest(HttpListenerRequest request, IDictionary<string, object> environment)
        {
            this.request = request;
            this.environment = environment;
        }

        public string Method => request.HttpMethod;
        public PathString Path => new PathString((string)environment["owin.RequestPath"]);
        public Uri Uri => request.Url;
        public bool IsSecure => request.IsSecureConnection;
        public NameValueCollection Query => request.QueryString;
        public NameValueCollection Headers => request.Headers;
        public Stream Body => request.InputStream;
        public bool HasBody => request.HasEntityBody;
        public string RemoteIpAddress => (string)environment["server.RemoteIpAddress"];

        public IPrincipal User
        {
            get => environment.TryGetValue("server.User", out var user) ? (IPrincipal)user : null;
            set => environment["server.User"] = value;
        }

        /// <summary>Reads the body as a urlencoded form once (whatever its content type); later calls get the same values.</summary>
        public async Task<NameValueCollection> ReadFormAsync()
        {
            if (form == null)
            {
                using (var reader = new StreamReader(Body, Encoding.UTF8))
                    form = HttpUtility.ParseQueryString(await reader.ReadToEndAsync());
            }
            return form;
        }
    }

    public class OwinResponse
    {
        private readonly HttpListenerResponse response;

        internal OwinResponse(HttpListenerResponse response)
        {
            this.response = response;
        }

        public int StatusCode
        {
            get => response.StatusCode;
            set => response.StatusCode = value;
        }

        public string ReasonPhrase
        {
            get => response.StatusDescription;
            set => response.StatusDescription = value;
        }

        public string ContentType
        {
            get => response.ContentType;
            set => response.ContentType = value;
        }

        public long? ContentLength
        {
            // The getter never gives null: an unset length reads as 0. Setting null switches to
            // chunked sending, whereas Microsoft.Owin simply drops the header.
            get => response.ContentLength64;
            set
            {
                if (value.HasValue) response.ContentLength64 = value.Value;
                else response.SendChunked = true;
            }
        }

        public WebHeaderCollection Headers => response.Headers;
        public Stream Body => response.OutputStream;

        /// <summary>Adds a header, routing the ones HttpListener keeps as properties to those properties.</summary>
        public void AppendHeader(string name, string value)
        {
            if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase)) ContentType = value;
            else if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase)) ContentLength = long.Parse(value);
            else if (string.Equals(name, "Location", StringComparison.OrdinalIgnoreCase)) response.RedirectLocation = value;
            else if (!string.Equals(name, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(name, "Connection", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(name, "Keep-Alive", StringComparison.OrdinalIgnoreCase))
                response.AppendHeader(name, value);
        }

        /// <summary>Writes the whole body as UTF-8 text with its length.</summary>
        public Task WriteAsync(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            // Content-Length is set to this text alone, so one call must carry the whole body.
            // Microsoft.Owin leaves the length alone and allows several writes.
            response.ContentLength64 = bytes.Length;
            return response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
        }
    }

    public struct PathString : IEquatable<PathString>
    {
        /// <summary>
        /// Any value is accepted, whereas Microsoft.Owin throws when a non-empty path does not
        /// start with '/'.
        /// </summary>
        public PathString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public bool StartsWithSegments(PathString other, out PathString remaining)
        {
            var value = Value ?? "";
            var start = other.Value ?? "";
            if (value.StartsWith(start, StringComparison.OrdinalIgnoreCase)
                && (value.Length == start.Length || value[start.Length] == '/'))
            {
                remaining = new PathString(value.Substring(start.Length));
                return true;
            }
            remaining = default(PathString);
            return false;
        }

        public bool Equals(PathString other) => string.Equals(Value ?? "", other.Value ?? "", StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => obj is PathString other && Equals(other);
        public override int GetHashCode() => (Value ?? "").ToLowerInvariant().GetHashCode();
        /// <summary>
        /// The raw value is returned, whereas Microsoft.Owin returns the escaped URI form.
        /// </summary>
        public override string ToString() => Value ?? "";
        public static bool operator ==(PathString left, PathString right) => left.Equals(right);
        public static bool operator !=(PathString left, PathString right) => !left.Equals(right);
    }
}
