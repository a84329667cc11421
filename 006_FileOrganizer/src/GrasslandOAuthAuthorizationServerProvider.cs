/*
 * Issues OAuth tokens for two grant types through the OWIN authorization server pipeline. A
 * client-credentials request passes when its access code matches the configured master key or any
 * stored FileOrganizer configuration, and that code then becomes the client id and the Name claim.
 * A password request is checked against the injected security guard, and its token carries the
 * user name and the guard's roles as claims.
 */
using Grassland.Foundation;
using Microsoft.Owin.Security.OAuth;
using Microsoft.Practices.Unity;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace FileOrganizer
{
    public class GrasslandOAuthAuthorizationServerProvider : OAuthAuthorizationServerProvider
    {

		[Dependency("Web")]
		public IGrasslandSecurityGuard SecurityGuard { get; set; }

		[Dependency]
		public Grassland.Foundation.IServiceBase<FileOrganizer.Domains.FileOrganizerConfiguration> FileOrganizerConfigurations { get; set; }
		[Dependency]
		public IConfigurationManager ConfigurationManager { get; set; }


		public async override Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
        {

            string username = string.Empty;
            string password = string.Empty;

            // Only requests that carry neither form nor basic-header client credentials reach the
            // grant checks below; a request that does carry them is left unvalidated here.
            if (!context.TryGetFormCredentials(out username, out password) && !context.TryGetBasicCredentials(out username, out password))
            {
                if (context.Parameters["grant_type"].ToString() == "client_credentials")
                {

                    string accessCode = context.Parameters["access_code"];
                    if (!string.IsNullOrEmpty(accessCode))
                    {
                        // The master key is checked first; an empty or missing access code never
                        // reaches either comparison, so such a request stays unvalidated.
                        if (ConfigurationManager.Set<Common.NorrilorConfiguration>().Get<string>(x => x.MasterAccessKey) == accessCode)
                        {
                            context.OwinContext.Set("oauth:client", accessCode);
                            context.Validated(accessCode);
                        }
                        else if (FileOrganizerConfigurations.GetCollection().Any(x => x.AccessCode == accessCode))
                        {

                            // Validated(accessCode) makes the access code the client id, which
                            // GrantClientCredentials later writes into the Name claim.
                            context.OwinContext.Set("oauth:client", accessCode);
                            context.Validated(accessCode);
                        }

                    }

                }
                
                else if (context.Parameters["grant_type"].ToString() == "password")
                {
                
                    string userName = context.Parameters["username"].ToString();
                    string userPassword = context.Parameters["password"].ToString();
                    if (SecurityGuard.Authenticate(userName, userPassword))
                    {
                        context.OwinContext.Set("oauth:client", userName);
                        // Validated is called without a client id, so the user name is kept only
                        // in the OWIN context under oauth:client.
                        context.Validated();
                    }

                }
            }
        }

        public override Task GrantClientCredentials(OAuthGrantClientCredentialsContext context)
        {



            var oAuthIdentity = new ClaimsIdentity(context.Options.AuthenticationType);
            oAuthIdentity.AddClaim(new Claim(ClaimTypes.Name, context.ClientId));

            var ticket = new Microsoft.Owin.Security.AuthenticationTicket(oAuthIdentity, new Microsoft.Owin.Security.AuthenticationProperties());
            context.Validated(ticket);
            return base.GrantClientCredentials(context);

        }
        public async override Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
        {

            // The password was already checked against the security guard during client
            // validation; here only blank user names or passwords are turned away.
            if (string.IsNullOrWhiteSpace(context.UserName) || string.IsNullOrWhiteSpace(context.Password))
            {
                context.Rejected();

                return;
            }

            var oAuthIdentity = new ClaimsIdentity(context.Options.AuthenticationType);
            oAuthIdentity.AddClaim(new Claim(ClaimTypes.Name, context.UserName));
            // Each role returned by the security guard becomes its own Role claim; an empty role
            // list leaves only the Name claim.
            foreach (var item in SecurityGuard.GetRoles(context.UserName))
            {
                oAuthIdentity.AddClaim(new Claim(ClaimTypes.Role, item));
            }
            context.Validated(oAuthIdentity);

        }

    }
}
