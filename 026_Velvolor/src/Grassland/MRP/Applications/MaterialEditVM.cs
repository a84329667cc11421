/*
 * Edit view model for a material. Picking a product copies its id, item code, name and typical
 * unit into the material. Loading a material hands it to the substitutions view model and shows
 * its product as selected.
 */
using System.Linq;
using Grassland.Applications;
using Grassland.Declarative;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Edits a material: the raw material product it stands for (picked with ItemSearch) and its
    /// substitutes (MaterialSubstitutionsVM, shown by SubstitutionLinesEditV).
    /// </summary>
    [QuickPropertyChanged]
    public class MaterialEditVM : GrasslandEditVM<Material>
    {
        [Dependency]
        public ItemSearchVM ItemSearch { get; set; }
        [Dependency]
        public MaterialSubstitutionsVM Substitutions { get; set; }

        public MaterialEditVM()
        {
            includes = new string[] { "Product", "Substitutions.Product" };
        }

        Product selectedProduct;
        public Product SelectedProduct
        {
            get { return selectedProduct; }
            set
            {
                if (selectedProduct == value) return;
                selectedProduct = value;
                // Setting null clears only the selection; the material keeps the product fields
                // copied earlier.
                if (selectedProduct != null)
                {
                    Model.ProductId = selectedProduct.Id;
                    Model.ItemCode = selectedProduct.ItemCode;
                    Model.Name = selectedProduct.Name;
                    Model.Unit = selectedProduct.TypicalUnit;
                }
                RaisePropertyChanged(() => SelectedProduct);
            }
        }

        protected override void onModelChanged(Material model)
        {
            Substitutions.Model = model;
            // The field is set directly, so a loaded material's product fields are not overwritten
            // by the setter and no change notice is raised.
            selectedProduct = model.Product;
        }

    }
}
