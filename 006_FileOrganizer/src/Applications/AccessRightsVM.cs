/*
 * List view model for access rights. Its constructor hands the base the AccessRightEditV type and
 * adds four columns, two of them audit update fields.
 */
using FileOrganizer.Domains;
using Grassland.Applications;

namespace FileOrganizer.Applications
{
    public class AccessRightsVM : ListVM<AccessRight>
    {
        public AccessRightsVM()
            : base(null, typeof(AccessRightEditV), null)
        {
            this.SetColumn(x => x.Name)
                .SetColumn(x => x.Type)
                .SetColumn(x => x.Audit.UpdatedBy)
                .SetColumn(x => x.Audit.UpdatedDate);
        }

    }
}
