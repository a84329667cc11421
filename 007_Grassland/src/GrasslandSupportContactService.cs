/*
 * Supplies support-contact details: the company name from local settings, the signed-in user name
 * from the authentication manager, and an email taken from that user's record or, failing that,
 * from local settings.
 */
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Linq;


namespace Grassland
{
    public class GrasslandSupportContactService : ISupportContactService
    {

        /// <summary>
        /// Unity fills these properties after construction, and every member dereferences them, so
        /// they must be set before use.
        /// </summary>
        [Dependency]
        public IGrasslandAuthenticationManager AuthenticationManager { get; set; }

        [Dependency]
        public IServiceBase<Domain.User> Users { get; set; }

        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        #region ISupportContactService Members

        public string Name
        {
            get
            {
                return LocalSettingsManager.CompanyName;
            }
        }

        public string UserName
        {
            get
            {
                return AuthenticationManager.CurrentUser;
            }
        }

        public string Email
        {
            get
            {
                try
                {
                    // Single quotes are doubled before being embedded in the query text, so O'Neil
                    // becomes 'O''Neil'. A null user name queries for an empty one.
                    var user = Users.GetCollection(string.Format("it.UserName = '{0}'", (UserName ?? string.Empty).Replace("'", "''"))).FirstOrDefault();
                    if (user != null)
                    {
                        return user.Email;
                    }
                }
                catch
                {

                }
                // Reached when no user matches or when the lookup threw, since the empty catch
                // swallows every exception.
                return LocalSettingsManager.Email;
            }
        }

        #endregion
    }
}
