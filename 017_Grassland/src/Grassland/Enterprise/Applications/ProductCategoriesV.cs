/*
 * Defines the view and view model for the product category list. The view model hands the view
 * type to its ListVM base and sets up the grid columns in its constructor.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using System;
using System.Windows;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Adds nothing to ListV. Only its type is used, passed by the view model to its base
    /// constructor.
    /// </summary>
    public class ProductCategoriesV:ListV
    {
    }
    /// <summary>
    /// Flat category list, with Name shown 200 wide next to Description. New and edit both open
    /// ProductCategoryEditV.
    /// </summary>
    [AutoCommands]
    public class ProductCategoriesVM:ListVM<ProductCategory>
    {
        public ProductCategoriesVM(IEventAggregator eventService)
            : base(typeof(ProductCategoriesV), null, null)
        {
            this.SetColumn(x => x.Name, width: 200)
                .SetColumn(x => x.Description);
        }

        public override Type ItemEditView
        {
            get
            {
                return typeof(ProductCategoryEditV);
            }
        }

        public override Type ItemNewView
        {
            get
            {
                return typeof(ProductCategoryEditV  );
            }
        }

    }
}
