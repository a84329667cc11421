/*
 * List view type for access rights, adding nothing to ListV.
 */
using Grassland.Applications;

namespace FileOrganizer.Applications
{
    public class AccessRightsV : ListV
    {
    }
}
