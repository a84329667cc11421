/*
 * Decides whether a principal may act in a named context, as an Enterprise Library authorization
 * provider. Authorize grants everything when local settings turn authentication off. Otherwise it
 * loads the stored roles with their Authorization data and checks the caller's ASP.NET role names
 * against them. The caller's name and role names are kept on the instance between calls, and they
 * are refreshed only when a different non-empty name arrives.
 */
using Grassland.Domain;
using Grassland.Foundation;
using Microsoft.Practices.EnterpriseLibrary.Security;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Web.Security;

namespace Grassland.Security
{
    public class GrasslandAuthorizationProvider : IAuthorizationProvider
    {
        [Dependency]
        public IUnityContainer Container { get; set; }
        private IServiceBase<Role> roles;
        public IServiceBase<Role> RoleService
        {
            get
            {
                // Resolves the role service from the injected container on first use and keeps it.
                return roles ?? (roles = this.Container.Resolve<IServiceBase<Role>>());
            }
        }
        
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        private List<Role> roleList { get; set; }
        private string UserName { get; set; }
        private List<string> RoleNames { get; set; }
        
        public bool Authorize(IPrincipal principal, string context)
        { 
            if (LocalSettingsManager.NoAuthentication)
            {
                return true;
            }
            // The role list is loaded only when nothing is cached yet, and the user-change branch
            // below reloads it.
            if (roleList == null)
            {
                roleList = RoleService.GetCollection(includes: new[] { "Authorization" }).ToList();
            }
            //check user and role
            if (UserName != principal.Identity.Name && !String.IsNullOrEmpty(principal.Identity.Name))
            {
                // If loading fails, the caller is treated as having no roles, so the check below
                // denies access.
                try
                {
                    roleList = RoleService.GetCollection(includes: new[] { "Authorization" }).ToList();
                    UserName = principal.Identity.Name;
                    RoleNames = Roles.GetRolesForUser(UserName).ToList();
                }
                catch
                {
                    UserName = String.Empty;
                    RoleNames = new List<string>();
                }
            }
            else if (String.IsNullOrEmpty(principal.Identity.Name))
            {
                UserName = String.Empty;
                RoleNames = new List<string>();
            }
            // Anonymous or role-less callers are denied.
            if (RoleNames.Count == 0)
            {
                return false;
            }
            if (RoleNames.Contains("Administrator"))
            {
                return true;
            }
            //caller is contianed in Authorization?
            if(RoleNames.Intersect(roleList.Select(x=>x.Name)).Count() == 0)
            {
                //none of the caller's roles is a stored role (e.g. it was deleted): no rights
                return false;
            }
            return getAuthorization(RoleNames, context);
        }
        private bool getAuthorization(List<string> roleNames, string context)
        { 
            foreach (string roleName in roleNames)
            {
                // SingleOrDefault throws if two stored roles share the same name.
                Role r = roleList.SingleOrDefault(x => x.Name == roleName);
                if (r != null) 
                {
                   RoleAuthorization a = r.Authorization;
                   if(a == null)
                       continue;
                   // A context missing from Rights counts as no right. The first role whose entry
                   // is true grants access, so roles A (no entry) and B (true) give true.
                   if (a.Rights.ContainsKey(context))
                   {
                       if (a.Rights[context])
                       {
                           return true;
                       }
                   }
                }
            }
            return false;
        }
        
    }
}
