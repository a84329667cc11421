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

    public class WorkOrdersVM : VelvolorCollectionVM<WorkOrder>
    {
        
        public WorkOrdersVM(Microsoft.Practices.Prism.Events.IEventAggregator eventService) : base(eventService) 
        {
            query =DocumentStatusQuery.GenerateNot(WorkOrderStatus.Canceled, WorkOrderStatus.Closed);
            FilterActions = new List<Tuple<Func<WorkOrder, string, bool>, string>>{
                new Tuple<Func<WorkOrder, string, bool>,string>((x,y)=>x.Document.DocumentId.TextFilter(y), "Document ID"),
                new Tuple<Func<WorkOrder, string, bool>,string>((x,y)=>x.ReferenceID.TextFilter(y), "Reference ID"),
                new Tuple<Func<WorkOrder, string, bool>,string>((x,y)=>x.BOMID.TextFilter(y), "BOM ID"),
                new Tuple<Func<WorkOrder, string, bool>,string>((x,y)=>x.BillOfMaterialReferenceID.TextFilter(y), "BOM Reference ID"),
                new Tuple<Func<WorkOrder, string, bool>,string>((x,y)=>x.ProductName.TextFilter(y), "Product Name"),
                
            };
        }
        protected override void SelectItem(WorkOrder item)
        {
            base.SelectItem(item);
            if (item != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(WorkOrderTabV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            NavigationService.RemoveContextualMenu(typeof(WorkOrderTabV));
        }
        public override Type ItemDetailView
        {
            get { return typeof(WorkOrderV); }
        }
        
    }
}
