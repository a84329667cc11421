/*
 * Exposes the GarbeZoService base behaviour for the domain's PurchaseItem entities.
 */
using GL = Grassland.Enterprise.Domain;

namespace GarbeZo.Services
{
    public class PurchaseItemService : GarbeZoService<GL.PurchaseItem>
    {
    }
}
