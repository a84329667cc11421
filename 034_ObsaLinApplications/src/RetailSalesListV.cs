/*
 * Declares a view that adds nothing to its ListV base.
 */
namespace ObsaLin.Applications
{
    public class RetailSalesListV:Grassland.Applications.ListV
    {
        public RetailSalesListV()
        {
        }
    }
}
