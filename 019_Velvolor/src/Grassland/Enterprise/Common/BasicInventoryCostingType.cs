/*
 * Three basic inventory costing choices: latest, highest or average cost.
 */
namespace Grassland.Enterprise.Common
{
    public enum BasicInventoryCostingType
    {
        Latest,
        Highest,
        Average
    }
}
