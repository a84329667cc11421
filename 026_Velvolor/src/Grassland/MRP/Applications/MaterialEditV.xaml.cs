/*
 * Holds the code-behind for the material edit view, which takes its view model through the
 * constructor. It also defines a search view model that looks up material products by item code as
 * the user types.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.MRP.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Grassland.Infrastructure;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Interaction logic for MaterialEditV.xaml
    /// </summary>
    public partial class MaterialEditV : UserControl
    {
        public MaterialEditV(MaterialEditVM vm)
        {
            InitializeComponent();
            // Setting the injected view model as DataContext lets the XAML bindings resolve
            // against it.
            this.DataContext = vm;

        }
    }
    public class ItemSearchVM : GrasslandEntitySearchVM<Product>
    {
        public ItemSearchVM()
            : base(typeof(RawMaterialListV), null, typeof(RawMaterialEditV))
        {

        }

        protected override void query(string item)
        {
            // This predicate limits the search to products whose Type flag is Material, and it is
            // sent as AdditionalPredicate.
            string p = Grassland.Services.FlagQuery.Generate("Type", ProductType.Material);
            // Null or empty search text skips the query, and QueryCollection keeps its previous
            // results instead of being cleared.
            if (!string.IsNullOrEmpty(item))
            {
                // The search matches on ItemCode and asks for a page of five results.
                var query = Service.Query(new Grassland.Foundation.DTO.QueryModel
                {
                    PageSize = 5,
                    Type = "ItemCode",
                    SearchText = item,
                    AdditionalPredicate = p
                });
                QueryCollection = query.List;
            }
        }
    }
}
