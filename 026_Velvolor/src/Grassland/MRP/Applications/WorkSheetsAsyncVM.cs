/*
 * Archive list of work sheets, loaded asynchronously and limited to cancelled or closed sheets,
 * each with its WorkOrder included. Searching uses server-side query text templates. Selecting a
 * sheet shows the WorkSheetTabV ribbon for its id, and leaving the view removes that ribbon.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using ObsaLin.Common;

namespace Grassland.MRP.Applications
{
    public class WorkSheetsAsyncVM : GrasslandAsyncCollectionVM<WorkSheet>
    {
        public WorkSheetsAsyncVM(IEventAggregator eventService) : base(eventService) {
            includes = new string[] { "WorkOrder" };
            query = DocumentStatusQuery.Generate(WorkSheetStatus.Cancelled, WorkSheetStatus.Closed);
            // Each tuple pairs a query template with its label; the {0} placeholder takes the
            // search text, so "1234" under "Work Order ID" gives it.WOID LIKE '%1234%'.
            QueryActions = new List<Tuple<string, string>>()
            {
                  new Tuple<string, string>("it.Document.DocumentId LIKE '%{0}%'", "BOM No"),
                  new Tuple<string, string>("it.WOID LIKE '%{0}%'", "Work Order ID"),
                  new Tuple<string, string>("it.WorkOrder.ProductName LIKE '%{0}%'", "Product Name")
            };
        }
        protected override void SelectItem(WorkSheet item)
        {
            base.SelectItem(item);
            // A null selection leaves the ribbon as it is.
            if (item != null)
            {
                var query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(WorkSheetTabV), query);
            }
        }
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            NavigationService.RemoveContextualMenu(typeof(WorkSheetTabV));
        }
    }
}
