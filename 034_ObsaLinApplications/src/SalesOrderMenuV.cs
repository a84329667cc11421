/*
 * Sidebar menu entry tied to the SalesOrder domain type.
 */
using Grassland.Declarative;
using Grassland.Infrastructure;

namespace ObsaLin.Applications
{
    [SideBar(Domain = typeof(Grassland.Enterprise.Domain.SalesOrder))]
    public class SalesOrderMenuV : Grassland.Applications.MenuItemV
    {
    }
}
