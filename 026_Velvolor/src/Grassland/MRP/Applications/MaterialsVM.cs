/*
 * Configures a collection view model for Material records. The constructor names Product as an
 * include and sets four text filters, each pairing a predicate over the material and the typed
 * text with its label. Both the edit and the new item views resolve to MaterialEditV.
 */
namespace Grassland.MRP.Applications
{
    using System;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Regions;
    using Grassland.Infrastructure;
    using Grassland.Foundation;
    using Grassland.Applications;
    using Grassland.Enterprise.Domain;
    using ObsaLin.Common;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Grassland.MRP.Common;

    public class MaterialsVM : GrasslandCollectionVM<Material>
    {
        public MaterialsVM(Microsoft.Practices.Prism.Events.IEventAggregator eventService) : base(eventService)
        {
            includes = new string[] { "Product" };
            // Each predicate hands the match to FilterHelper.TextFilter; the last two reach
            // through x.Product, the same navigation named in includes.
            FilterActions = new List<Tuple<Func<Material, string, bool>, string>>{
                new Tuple<Func<Material, string, bool>,string>((x,y)=>FilterHelper.TextFilter(x.ItemCode, y),"Item Code"),
                new Tuple<Func<Material, string, bool>,string>((x,y)=>FilterHelper.TextFilter(x.Name, y),"Name"),
                new Tuple<Func<Material, string, bool>,string>((x,y)=>FilterHelper.TextFilter(x.Product.ItemCode, y),"Product Item Code"),
                new Tuple<Func<Material, string, bool>,string>((x,y)=>FilterHelper.TextFilter(x.Product.Name, y),"Product Name")
            };
        }

        public override Type ItemEditView
        {
            get
            {
                return typeof(MaterialEditV);
            }
        }
        /// <summary>
        /// Returning the same type as ItemEditView makes creating and editing share one view.
        /// </summary>
        public override Type ItemNewView
        {
            get
            {
                return typeof(MaterialEditV);
            }
        }
    }
}
