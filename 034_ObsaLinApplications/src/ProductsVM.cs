/*
 * Product list model. It sets the filter choices for the collection base class and sends edit, new
 * and detail requests to ProductEditV.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Applications;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism;
using Grassland.Infrastructure;
using System.ComponentModel;

namespace ObsaLin.Applications
{
    public class ProductsVM : GrasslandCollectionVM<Product>
    {
        [Dependency]
        public IServiceBase<ProductCategory> ProductCategories { get; set; }

        public ProductsVM(IEventAggregator eventService, IServiceBase<ProductCategory> productCategories)
            : base(eventService) 
        {
            // Each filter pairs a predicate over a product and the typed text with its label. Name
            // and Description come first.
            base.FilterActions = new List<Tuple<Func<Product, string, bool>, string>>
            {
                Tuple.Create(new Func<Product, string, bool>((x, y) => FilterHelper.TextFilter(x.Name, y)), "Name"),
                Tuple.Create(new Func<Product, string, bool>((x, y) => FilterHelper.TextFilter(x.Description, y)), "Description")
            };

            // Categories are read once, here. For a category named Tools with Id 3, the Tools
            // filter keeps products whose ProductCategoryId is 3 and whose Name passes the text
            // filter. A category added later gets no filter in this instance.
            var cats = productCategories.GetCollection();
            var catactis = cats.Select(cat => Tuple.Create
                (new Func<Product, string, bool>((x, y) => 
                    x.ProductCategoryId == cat.Id 
                    && FilterHelper.TextFilter(x.Name, y)), cat.Name)).ToList();
            FilterActions.AddRange(catactis);
        }

        public override Type ItemEditView
        {
            get { return typeof(ProductEditV); }
        }
        
        public override Type ItemNewView
        {
            get { return typeof(ProductEditV); }
        }

        public override Type ItemDetailView
        {
            get { return typeof(ProductEditV); }
        }
    }
}
