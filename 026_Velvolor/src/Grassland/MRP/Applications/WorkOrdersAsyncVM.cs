/*
 * Paged list of work orders. The constructor sets a status query and five search options.
 * Selecting an order shows its contextual tab keyed by its id, and leaving the list removes that
 * tab.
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
    using Grassland.MRP.Common;

    public class WorkOrdersAsyncVM : GrasslandAsyncCollectionVM<WorkOrder>
    {
        public WorkOrdersAsyncVM(Microsoft.Practices.Prism.Events.IEventAggregator eventService) : base(eventService)
        {
           
            query = DocumentStatusQuery.Generate(WorkOrderStatus.Cancelled,WorkOrderStatus.Closed);
            // Each option pairs a filter template, whose {0} takes the typed text, with its label;
            // the list can search document id, reference id, BOM id, BOM reference id and product
            // name.
            QueryActions = new List<Tuple<string, string>>{
                new Tuple<string, string>("it.Document.DocumentId LIKE '%{0}%'","Document ID"),
                new Tuple<string, string>("it.ReferenceID LIKE '%{0}%'","Reference ID"),
                new Tuple<string, string>("it.BOMID LIKE '%{0}%'","BOMID"),
                new Tuple<string, string>("it.BillOfMaterialReferenceID LIKE '%{0}%'","BOM Reference ID"),
                new Tuple<string, string>("it.ProductName LIKE '%{0}%'","Product Name")
            };
        }

        protected override void SelectItem(WorkOrder item)
        {
            base.SelectItem(item);
            // The base selection runs first; a null selection requests no tab.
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
            // Removing the tab on leaving keeps it from staying on for an order no longer shown.
            NavigationService.RemoveContextualMenu(typeof(WorkOrderTabV));
        }

        public override Type ItemDetailView
        {
            get { return typeof(WorkOrderV); }
        }
    }
}
