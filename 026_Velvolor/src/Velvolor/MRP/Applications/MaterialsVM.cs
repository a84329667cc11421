namespace Velvolor.MRP.Applications
{
    using System;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Regions;
    using Velvolor.Infrastructure;
    using Velvolor.Foundation;
    using Velvolor.Applications;
    using Velvolor.Enterprise.Domain;
    using ObsaLin.Common;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Velvolor.MRP.Common;

    public class MaterialsVM : VelvolorCollectionVM<Material>
    {
        public MaterialsVM(Microsoft.Practices.Prism.Events.IEventAggregator eventService) : base(eventService)
        {
            includes = new string[] { "Product" };
            FilterActions = new List<Tuple<Func<Material, string, bool>, string>>{
                new Tuple<Func<Material, string, bool>,string>((x,y)=>x.ItemCode.TextFilter(y),"Item Code"),
                new Tuple<Func<Material, string, bool>,string>((x,y)=>x.Name.TextFilter(y),"Name"),
                new Tuple<Func<Material, string, bool>,string>((x,y)=>x.Product.ItemCode.TextFilter(y),"Product Item Code"),
                new Tuple<Func<Material, string, bool>,string>((x,y)=>x.Product.Name.TextFilter(y),"Product Name")
            };
        }

        public override Type ItemEditView
        {
            get
            {
                return typeof(MaterialEditV);
            }
        }
        public override Type ItemNewView
        {
            get
            {
                return typeof(MaterialEditV);
            }
        }
    }
}
