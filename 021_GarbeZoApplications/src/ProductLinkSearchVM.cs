/*
 * Link search view model for products. The constructor names ProductEditV for new and edit and
 * ProductsV for the collection as strings, while all four Type-valued view properties return null.
 */
using System;
using Grassland.Enterprise.Domain;
using Grassland.Applications;
using Grassland.Declarative;

namespace GarbeZo.Applications
{
    public class ProductLinkSearchVM : LinkSearchEntityVM<Product>
    {
        public ProductLinkSearchVM()
        {
            // The same edit view name serves both the new and the edit case.
            newView = "ProductEditV";
            editView = "ProductEditV";
            collectionView = "ProductsV";
        }

        public override Type ItemNewView
        {
            get
            {
                return null;
            }
        }

        public override Type ItemView
        {
            get
            {
                return null;
            }
        }
        public override Type CollectionView
        {
            get
            {
                return null;
            }
        }
        public override Type ItemEditView
        {
            get
            {
                return null;
            }
        }
    }
}
