/*
 * Declares an empty product list view that adds nothing to ListV.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;

namespace Grassland.Enterprise.Applications {
    public class ProductListV : ListV {
    }
}
