/*
 * An empty class that declares only the PurchaseRequestMenu type.
 */
namespace GarbeZo.Applications
{
    public class PurchaseRequestMenu
    {
    }
}
