/*
 * Sets up the material list view model: the constructor declares five grid columns, and the query
 * hook asks for each material's related product as well.
 */
using Grassland;
using Grassland.Applications;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Applications;

namespace Grassland.MRP.Applications
{
    [AutoCommands]
    public class MaterialListVM : ListVM<Material>
    {
        public MaterialListVM() : base()
        {
            this.SetColumn(x => x.ItemCode, "Item Code", true, 150)
                .SetColumn(x => x.Name, "Name", true, -1)
                .SetColumn(x => x.Product.ItemCode, "Product Item Code", true, 0)
                .SetColumn(x => x.Product.Name, "Product Name", true, -1)
                .SetColumn(x => x.Audit.UpdatedDate, "Last Update", false, 0, null, null, null, Grassland.Infrastructure.DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120d));
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            model = base.processQuery(model);
            // Assigning a new array replaces any Includes the base set; "Product" is listed
            // because the Product Item Code and Product Name columns read through x.Product.
            model.Includes = new string[] { "Product" };
            return model;
        }
    }
}
