using Velvolor.Applications;
using Velvolor.Declarative;
using Velvolor.Domain;
using Velvolor.Enterprise.Domain;
using Velvolor.Foundation;
using Velvolor.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using System;
using System.Windows;

namespace Velvolor.Enterprise.Applications
{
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
