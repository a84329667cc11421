/*
 * Declares the side bar menu item view for material return notes. It adds nothing to MenuItemV.
 */
namespace Grassland.MRP.Applications
{
    using Grassland.Applications;
    using Grassland.Enterprise.Domain;
    using Grassland.Infrastructure;
    using Grassland.Declarative;

    [SideBar(Domain = typeof(MaterialReturnNote))]
    public class MRNBarV : MenuItemV
    {
        public MRNBarV()
        {
        }
    }
}
