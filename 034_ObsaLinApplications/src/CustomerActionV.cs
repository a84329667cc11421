/*
 * Marks an otherwise empty ActionV subclass with RibbonContextual("Customer", "DarkGreen").
 */
using Grassland.Declarative;
using Grassland.Applications;
using Grassland.Infrastructure;

namespace ObsaLin.Applications
{
    [RibbonContextual("Customer", "DarkGreen")]
    public class CustomerActionV : ActionV
    {
        public CustomerActionV()
        {
        }
    }
}
