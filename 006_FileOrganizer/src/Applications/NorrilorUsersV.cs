using Microsoft.Practices.EnterpriseLibrary.Logging;
using Grassland.Applications;
using Grassland.Foundation;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// Users list view.
    /// </summary>
    public class NorrilorUsersV : ListV
    {
        /// <summary>
        /// constructor
        /// </summary>
        public NorrilorUsersV()
        {
        }
    }
}
