/*
 * Lists the layout's table entries in columns for Number, Name (width -1), NonFunctional and
 * Payload, and uses OrderPointEditV as the edit view. Every assigned list is kept sorted by
 * Number.
 */
namespace Grassland.Business.FNB.Applications
{
    using Domains;
    using Grassland.Applications;
    using Grassland.Infrastructure;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using Microsoft.Practices.Prism.Commands;

    public class OrderPointsVM : ListVM<OrderPoint>
    {
        public OrderPointsVM() : base(null, typeof(OrderPointEditV))
        {
            this.SetColumn(x => x.Number)
                .SetColumn(x => x.Name, width: -1)
                .SetColumn(x => x.NonFunctional)
                .SetColumn(x => x.Payload);
        }

        public override List<OrderPoint> Items
        {
            get
            {
                return base.Items;
            }

            set
            {
                base.Items = value;

                // Sorting after the base setter means any assigned list, such as numbers 3, 1, 2,
                // is stored as 1, 2, 3.
                this.items = this.items.OrderBy(x => x.Number).ToList();
            }
        }
    }
}
