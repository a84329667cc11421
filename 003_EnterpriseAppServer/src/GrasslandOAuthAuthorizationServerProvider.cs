/*
 * OAuth server callbacks for the resource-owner password flow. ValidateClientAuthentication
 * accepts a request only when it carries no client id and secret, either as form fields or as
 * Basic credentials, its grant_type is "password", and SecurityGuard accepts the username and
 * password. If any of these fail, the context is neither validated nor rejected.
 * GrantResourceOwnerCredentials then issues an identity with a name claim and one role claim per
 * role that SecurityGuard returns.
 */
using Microsoft.Practices.Unity;
using Microsoft.Owin.Security.OAuth;
using System.Security.Claims;
using System.Threading.Tasks;
using Grassland.Foundation;

namespace Enterprise.AppServer
{
    public class GrasslandOAuthAuthorizationServerProvider : OAuthAuthorizationServerProvider
    {
        /// <summary>
        /// Filled by Unity from the registration named "Web"; StartUp resolves this provider
        /// through the container so the property gets set.
        /// </summary>
        [Dependency("Web")]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }
        public async override Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
        {
            string clientId = string.Empty;
            string clientSecret = string.Empty;

            if (!context.TryGetFormCredentials(out clientId, out clientSecret)
                && !context.TryGetBasicCredentials(out clientId, out clientSecret)
                && context.Parameters["grant_type"].ToString() == "password")
            {
                var username = context.Parameters["username"].ToString();
                var password = context.Parameters["password"].ToString();
                // This is the only place the password is checked; the grant step below only
                // rejects blank values.
                if (SecurityGuard.Authenticate(username, password))
                {

                    // identification stuff - used down the line as identification between clients
                    context.OwinContext.Set<string>("oauth:client", username);
                    context.Validated();
                }
            }
        }

        public async override Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
        {
            if (string.IsNullOrWhiteSpace(context.UserName) || string.IsNullOrWhiteSpace(context.Password))
            {
                context.Rejected();
                return;
            }
            var identity = new ClaimsIdentity(context.Options.AuthenticationType);
            identity.AddClaim(new Claim(ClaimTypes.Name, context.UserName));
            
            var roles = SecurityGuard.GetRoles(context.UserName);
            foreach (var role in roles)
            {
                identity.AddClaim(new Claim(ClaimTypes.Role, role));
            }
            context.Validated(identity);
        }
    }
}
