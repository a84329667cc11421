/*
 * Sidebar menu entry bound to the MaterialIssueNote domain by its SideBar attribute; MenuItemV
 * supplies its behaviour.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Grassland.Declarative;

namespace Grassland.MRP.Applications
{
    [SideBar(Domain = typeof(MaterialIssueNote))]
    public class MINMenuV : MenuItemV
    {
        public MINMenuV()
        {
        }
    }
}
