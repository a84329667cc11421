/*
 * Declares StockOnRequestListV, an empty subclass of ListV that adds no members of its own.
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Infrastructure;
using Grassland.Declarative;

namespace GarbeZo.Applications
{
    public class StockOnRequestListV : ListV
    {
    }
}
