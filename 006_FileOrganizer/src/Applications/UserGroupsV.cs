/*
 * A list view with an empty constructor that adds nothing to ListV.
 */
namespace FileOrganizer.Applications
{
    using Grassland.Applications;

    public class UserGroupsV : ListV
    {
        public UserGroupsV()
        {
        }
    }
}
