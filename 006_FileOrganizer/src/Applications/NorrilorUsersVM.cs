/*
 * Sets up the user list model, handing the user edit view type to the base list and defining two
 * columns.
 */
using System.Linq.Expressions;
using Grassland.Applications;
using FileOrganizer.Domains;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// Users View Model
    /// </summary>
    public class NorrilorUsersVM : ListVM<NorrilorUser>
    {
        public NorrilorUsersVM()
            : base(null, typeof(NorrilorUserEditV), null)
        {
            // Name keeps the default width, while Username is fixed at 250.
            SetColumn(f => f.Name).SetColumn(f => f.Username, width: 250);
        }
    }
}
