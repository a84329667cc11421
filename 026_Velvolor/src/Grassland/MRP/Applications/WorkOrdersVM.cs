/*
 * Drives the list of active work orders. The constructor limits the query to orders that are
 * neither Canceled nor Closed and sets five text filters. Selecting an order opens a contextual
 * WorkOrderTabV menu keyed by the order's id. Navigating away removes that menu, so the two
 * overrides work as a pair.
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

    public class WorkOrdersVM : GrasslandCollectionVM<WorkOrder>
    {
        
        public WorkOrdersVM(Microsoft.Practices.Prism.Events.IEventAggregator eventService) : base(eventService) 
        {
            // GenerateNot builds a query that leaves out both listed statuses, so canceled and
            // closed orders are excluded from this list.
            query =DocumentStatusQuery.GenerateNot(WorkOrderStatus.Canceled, WorkOrderStatus.Closed);
            FilterActions = new List<Tuple<Func<WorkOrder, string, bool>, string>>{
                new Tuple<Func<WorkOrder, string, bool>,string>((x,y)=>FilterHelper.TextFilter(x.Document.DocumentId, y), "Document ID"),
                new Tuple<Func<WorkOrder, string, bool>,string>((x,y)=>FilterHelper.TextFilter(x.ReferenceID, y), "Reference ID"),
                new Tuple<Func<WorkOrder, string, bool>,string>((x,y)=>FilterHelper.TextFilter(x.BOMID, y), "BOM ID"),
                new Tuple<Func<WorkOrder, string, bool>,string>((x,y)=>FilterHelper.TextFilter(x.BillOfMaterialReferenceID, y), "BOM Reference ID"),
                new Tuple<Func<WorkOrder, string, bool>,string>((x,y)=>FilterHelper.TextFilter(x.ProductName, y), "Product Name"),
                
            };
        }
        protected override void SelectItem(WorkOrder item)
        {
            base.SelectItem(item);
            // A null selection only runs the base logic and leaves any contextual menu already
            // open in place.
            if (item != null)
            {
                UriQuery query = new UriQuery();
                // The id is passed as text; an order with Id 42 adds the pair id, "42".
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(WorkOrderTabV), query);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // This removes the WorkOrderTabV menu that SelectItem opened, so it does not stay
            // after this view is left.
            NavigationService.RemoveContextualMenu(typeof(WorkOrderTabV));
        }
        /// <summary>
        /// Detail navigation targets WorkOrderV, which differs from the WorkOrderEditV editor that
        /// the side bar opens.
        /// </summary>
        public override Type ItemDetailView
        {
            get { return typeof(WorkOrderV); }
        }
        
    }
}
