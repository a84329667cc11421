// Stand-in for Microsoft.Owin.Security.OAuth: the token endpoint (client validation, then the password or
// client-credentials grant through the provider) and bearer authentication of later requests.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.OAuth;
using Newtonsoft.Json.Linq;

namespace Microsoft.Owin.Security.OAuth
{
    public class OAuthAuthorizationServerOptions
    {
        public string AuthenticationType { get; set; } = "Bearer";
        public PathString TokenEndpointPath { get; set; }
        public TimeSpan AccessTokenExpireTimeSpan { get; set; } = TimeSpan.FromMinutes(20);
        public bool AllowInsecureHttp { get; set; }
        public OAuthAuthorizationServerProvider Provider { get; set; } = new OAuthAuthorizationServerProvider();
    }

    public class OAuthBearerAuthenticationOptions
    {
        public string AuthenticationType { get; set; } = "Bearer";
    }

    /// <summary>Validates nothing and grants nothing until a subclass does.</summary>
    public class OAuthAuthorizationServerProvider
    {
        public virtual Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context) => Task.FromResult(0);
        public virtual Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context) => Task.FromResult(0);
        public virtual Task GrantClientCredentials(OAuthGrantClientCredentialsContext context) => Task.FromResult(0);
    }

    public abstract class BaseValidatingContext
    {
        protected BaseValidatingContext(IOwinContext context, OAuthAuthorizationServerOptions options)
        {
            OwinContext = context;
            Options = options;
        }

        public IOwinContext OwinContext { get; }
        public OAuthAuthorizationServerOptions Options { get; }
        public bool IsValidated { get; private set; }

        public virtual bool Validated()
        {
            IsValidated = true;
            return true;
        }

        public void Rejected() => IsValidated = false;
    }

    public class OAuthValidateClientAuthenticationContext : BaseValidatingContext
    {
        public OAuthValidateClientAuthenticationContext(IOwinContext context, OAuthAuthorizationServerOptions options, NameValueCollection parameters)
            : base(context, options)
        {
            Parameters = parameters;
        }

        public NameValueCollection Parameters { get; }
        public string ClientId { get; private set; }

        public bool Validated(string clientId)
        {
            ClientId = clientId;
            return Validated();
        }

        /// <summary>client_id / client_secret from the form body.</summary>
        public bool TryGetFormCredentials(out string clientId, out string clientSecret)
        {
            clientId = Parameters["client_id"];
            clientSecret = string.IsNullOrEmpty(clientId) ? null : Parameters["client_secret"];
            if (string.IsNullOrEmpty(clientId)) return false;
            ClientId = clientId;
            return true;
        }

        /// <summary>id:secret from an "Authorization: Basic" header.</summary>
        public bool TryGetBasicCredentials(out string clientId, out string clientSecret)
        {
            clientId = clientSecret = null;
            var header = OwinContext.Request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;
            try
            {
                var text = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                var colon = text.IndexOf(':');
                if (colon <= 0) return false;
                clientId = text.Substring(0, colon);
                clientSecret = text.Substring(colon + 1);
                ClientId = clientId;
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }

    public abstract class BaseValidatingTicketContext : BaseValidatingContext
    {
        protected BaseValidatingTicketContext(IOwinContext context, OAuthAuthorizationServerOptions options, string clientId, IList<string> scope)
            : base(context, options)
        {
            ClientId = clientId;
            Scope = scope;
        }

        public string ClientId { get; }
        public IList<string> Scope { get; }
        public AuthenticationTicket Ticket { get; private set; }

        public bool Validated(AuthenticationTicket ticket)
        {
            Ticket = ticket;
            return Validated();
        }

        public bool Validated(ClaimsIdentity identity) => Validated(new AuthenticationTicket(identity, new AuthenticationProperties()));
    }

    public class OAuthGrantResourceOwnerCredentialsContext : BaseValidatingTicketContext
    {
        public OAuthGrantResourceOwnerCredentialsContext(IOwinContext context, OAuthAuthorizationServerOptions options, string clientId, string userName, string password, IList<string> scope)
            : base(context, options, clientId, scope)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; }
        public string Password { get; }
    }

    public class OAuthGrantClientCredentialsContext : BaseValidatingTicketContext
    {
        public OAuthGrantClientCredentialsContext(IOwinContext context, OAuthAuthorizationServerOptions options, string clientId, IList<string> scope)
            : base(context, options, clientId, scope)
        {
        }
    }
}

namespace Owin
{
    public static class OAuthExtensions
    {
        /// <summary>POST to the token endpoint: the provider validates the client, then grants the password or
        /// client_credentials request; a granted ticket goes back as a bearer access token.</summary>
        public static IAppBuilder UseOAuthAuthorizationServer(this IAppBuilder app, OAuthAuthorizationServerOptions options)
        {
            return app.Use(async (context, next) =>
            {
                // Only password and client_credentials grants are handled here. Katana's server
                // also handles authorization_code, refresh_token and custom extension grants, so
                // those get unsupported_grant_type in this stub. Katana also calls the provider's
                // ValidateTokenRequest and TokenEndpoint hooks between client validation and
                // writing the token. This stub skips both and goes straight from the client check
                // to the grant.
                if (context.Request.Method != "POST" || context.Request.Path != options.TokenEndpointPath
                    || (!options.AllowInsecureHttp && !context.Request.IsSecure))
                {
                    await next();
                    return;
                }

                var form = await context.Request.ReadFormAsync();
                var client = new OAuthValidateClientAuthenticationContext(context, options, form);
                await options.Provider.ValidateClientAuthentication(client);
                if (!client.IsValidated)
                {
                    await WriteJsonAsync(context, 400, new JObject { ["error"] = "invalid_client" });
                    return;
                }

                var scope = (form["scope"] ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                BaseValidatingTicketContext grant;
                switch (form["grant_type"])
                {
                    case "password":
                        grant = new OAuthGrantResourceOwnerCredentialsContext(context, options, client.ClientId, form["username"], form["password"], scope);
                        await options.Provider.GrantResourceOwnerCredentials((OAuthGrantResourceOwnerCredentialsContext)grant);
                        break;
                    case "client_credentials":
                        grant = new OAuthGrantClientCredentialsContext(context, options, client.ClientId, scope);
                        await options.Provider.GrantClientCredentials((OAuthGrantClientCredentialsContext)grant);
                        break;
                    default:
                        await WriteJsonAsync(context, 400, new JObject { ["error"] = "unsupported_grant_type" });
                        return;
                }
                if (!grant.IsValidated || grant.Ticket == null)
                {
                    await WriteJsonAsync(context, 400, new JObject { ["error"] = "invalid_grant" });
                    return;
                }

                var ticket = grant.Ticket;
                var now = DateTimeOffset.UtcNow;
                ticket.Properties.IssuedUtc = now;
                ticket.Properties.ExpiresUtc = now.Add(options.AccessTokenExpireTimeSpan);
                var body = new JObject
                {
                    ["access_token"] = TicketFormat.Protect(ticket),
                    ["token_type"] = "bearer",
                    ["expires_in"] = (long)options.AccessTokenExpireTimeSpan.TotalSeconds,
                };
                foreach (var pair in ticket.Properties.Dictionary.Where(p => !p.Key.StartsWith(".")))
                    body[pair.Key] = pair.Value;
                context.Response.AppendHeader("Cache-Control", "no-cache");
                context.Response.AppendHeader("Pragma", "no-cache");
                await WriteJsonAsync(context, 200, body);
            });
        }

        /// <summary>An unexpired access token in "Authorization: Bearer" becomes the request's user.</summary>
        public static IAppBuilder UseOAuthBearerAuthentication(this IAppBuilder app, OAuthBearerAuthenticationOptions options)
        {
            // Unlike Katana's bearer middleware, this stub ignores its options and has no provider
            // hook. It reads the token only from the Authorization header. It never adds a
            // "WWW-Authenticate: Bearer" challenge to 401 responses.
            return app.Use((context, next) =>
            {
                var header = context.Request.Headers["Authorization"];
                if (header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    var ticket = TicketFormat.Unprotect(header.Substring(7).Trim());
                    if (ticket != null && (ticket.Properties.ExpiresUtc ?? DateTimeOffset.MaxValue) > DateTimeOffset.UtcNow)
                        context.Request.User = new ClaimsPrincipal(ticket.Identity);
                }
                return next();
            });
        }

        private static Task WriteJsonAsync(IOwinContext context, int status, JObject body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json;charset=UTF-8";
            return context.Response.WriteAsync(body.ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
