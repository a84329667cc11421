using FileOrganizer.Domains.DTO;
using Grassland.Foundation.DTO;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// Searches users and groups by name for an access right (UserGroupSearchService).
    /// </summary>
    public class UserGroupSearchEntityVM : Grassland.Applications.GrasslandEntitySearchVM<UserGroupSearchItem>
    {
        public UserGroupSearchEntityVM()
            : base(null, null, null)
        {
        }

        /// <summary>
        /// Empty text sends no query and leaves the previous results in place.
        /// </summary>
        protected override void query(string item)
        {
            if (!string.IsNullOrEmpty(item))
                this.QueryCollection = this.Service.Query(new QueryModel { SearchText = item }).List;
        }
    }
}
