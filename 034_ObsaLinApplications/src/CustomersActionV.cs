/*
 * Marks an otherwise empty ActionV subclass with RibbonContextual("Customers", "DarkGreen").
 */
using Grassland.Declarative;
using Grassland.Applications;
using Grassland.Infrastructure;

namespace ObsaLin.Applications
{
    [RibbonContextual("Customers", "DarkGreen")]
    public class CustomersActionV : ActionV
    {
        public CustomersActionV()
        {
        }
    }
}
