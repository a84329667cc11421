/*
 * A view type for the table list that adds only a parameterless constructor to ListV.
 */
namespace Grassland.Business.FNB.Applications
{
    using System.Linq.Expressions;
    using Domains;
    using Grassland.Applications;

    public class OrderPointsV : ListV
    {
        public OrderPointsV()
            : base()
        {
        }
    }
}
