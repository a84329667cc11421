/*
 * Edit view model for an AccessRight; Unity injects its user-group search view model.
 */
using FileOrganizer.Domains;
using Grassland.Applications;
using Microsoft.Practices.Unity;

namespace FileOrganizer.Applications
{
    public class AccessRightEditVM : GrasslandEditVM<AccessRight>
    {
        [Dependency]
        public UserGroupSearchEntityVM UserGroupSearch { get; set; }
    }
}
