/*
 * Gives support contact details: the name from the first company profile, the signed-in user's
 * name, and that user's email, falling back to the company email.
 */
using System;
using System.Linq;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Grassland.Domain;
using Grassland.Enterprise.Domain;

namespace ObsaLin
{
    public class ObsaLinSupportContactService: ISupportContactService
    {
        CompanyProfile companyProfile;
        public ObsaLinSupportContactService(IServiceBase<CompanyProfile> companyProfiles)
        {
            // The profile is read once here. First throws if no profiles exist, and later changes
            // to the profile are not seen.
            this.companyProfile = companyProfiles.GetCollection(null).First();
        }

        public string Name
        {
            get { return companyProfile.Name; }
        }

        [Dependency]
        public IGrasslandAuthenticationManager AuthenticationManager { get; set; }

        [Dependency]
        public IServiceBase<User> Users { get; set; }

        public string UserName
        {
            get { return AuthenticationManager.CurrentUser; }
        }

        public string Email
        {
            get
            {
                // Quotes are doubled for the query, so a'b becomes 'a''b'; a null user name
                // searches for an empty one.
                var user = Users.GetCollection(string.Format("it.UserName = '{0}'", (UserName ?? string.Empty).Replace("'", "''"))).FirstOrDefault();
                if (user != null)
                {
                    return user.Email;
                }
                else return companyProfile.Email;
            }
        }
    }
}
