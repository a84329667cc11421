/*
 * Exposes Vendor entities through the generic GarbeZoService base.
 */
using Grassland.Enterprise.Domain;

namespace GarbeZo.Services
{
    public class VendorService : GarbeZoService<Vendor>
    {
    }
}
