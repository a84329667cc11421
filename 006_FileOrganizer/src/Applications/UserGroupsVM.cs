/*
 * Lists user groups with their name, last updater and update date, using UserGroupEditV as the
 * edit view type.
 */
namespace FileOrganizer.Applications
{
    using FileOrganizer.Domains;
    using Grassland.Applications;

    public class UserGroupsVM : ListVM<UserGroup>
    {
        public UserGroupsVM()
            : base(null, typeof(UserGroupEditV), null)
        {
            this.SetColumn(x => x.Name)
                .SetColumn(x => x.Audit.UpdatedBy)
                .SetColumn(x => x.Audit.UpdatedDate);
        }
    }
}
