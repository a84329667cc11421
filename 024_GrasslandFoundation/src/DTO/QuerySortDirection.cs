/*
 * Direction in which a query sorts: ascending or descending.
 */
namespace Grassland.Foundation.DTO
{
    public enum QuerySortDirection
    {
        Ascending,
        Descending
    }
}
