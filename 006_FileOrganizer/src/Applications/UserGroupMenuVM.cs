/*
 * Builds a menu with two pairs of actions split by a separator. The first pair lists or creates
 * user groups, and the second lists or adds users, each going through the navigation service. The
 * whole menu is disabled when local settings report a client rather than a server.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Infrastructure;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// UserGroupMenu View Model implementation
    /// </summary> 
    public class UserGroupMenuVM : MenuItemVM
    {
        /// <summary>
        /// constructor
        /// </summary>       
        public UserGroupMenuVM(ILocalSettingsManager localSettingsManager)
            : base()
        {                                    
            // Listing entries open in view mode through RequestList, while creation entries pass
            // the edit view type to RequestWork.
            SetMenuAction("User Groups", () => NavigationService.RequestList(typeof(UserGroupsV), DisplayMode.View), true)
            .SetMenuAction("New User Group", () => NavigationService.RequestWork(typeof(UserGroupEditV)), true).SetMenuSeparator()
            .SetMenuAction("View Users", () => NavigationService.RequestList(typeof(NorrilorUsersV), DisplayMode.View), true)
            .SetMenuAction("Add New User", () => NavigationService.RequestWork(typeof(NorrilorUserEditV)), true);
            
            // Check if client network
            if (!localSettingsManager.IsServer)
            {
                // The actions above stay registered on a client; only Enabled is cleared.
                Enabled = false;
            }
        }        
    }
}
