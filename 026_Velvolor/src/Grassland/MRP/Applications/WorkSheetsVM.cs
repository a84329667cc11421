/*
 * List of work sheets that are neither cancelled nor closed, each with its WorkOrder included. It
 * matches the archive list but uses GenerateNot and filters the loaded items in memory. Selecting
 * a sheet shows the WorkSheetTabV ribbon for its id, and leaving the view removes it.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using ObsaLin.Common;

namespace Grassland.MRP.Applications
{
    public class WorkSheetsVM : GrasslandCollectionVM<WorkSheet>
    {
        public WorkSheetsVM(IEventAggregator eventService) : base(eventService) {
            includes = new string[] { "WorkOrder" };
            query = DocumentStatusQuery.GenerateNot(WorkSheetStatus.Cancelled, WorkSheetStatus.Closed);
            // Each filter takes a sheet and the typed text and applies FilterHelper.TextFilter to
            // the document ID, the work order ID or the product name; the product-name filter
            // reads x.WorkOrder, the navigation listed in includes.
            FilterActions = new List<Tuple<Func<WorkSheet, string, bool>, string>> { new Tuple<Func<WorkSheet, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.DocumentId, y), "Document ID"), new Tuple<Func<WorkSheet, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.WOID, y), "Work Order ID"), new Tuple<Func<WorkSheet, string, bool>, string>((x, y) => FilterHelper.TextFilter(x.WorkOrder.ProductName, y), "Product Name") };
        }
        protected override void SelectItem(WorkSheet item)
        {
            base.SelectItem(item);       
            // Clearing the selection skips the ribbon request; otherwise the sheet's Id goes to
            // the tab as the "id" query value.
            if(item != null)
            {
                var query = new UriQuery();
                query.Add("id", item.Id.ToString());
                NavigationService.RequestContextualMenu(typeof(WorkSheetTabV),query);
            }
        }
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            NavigationService.RemoveContextualMenu(typeof(WorkSheetTabV));
        }
    }
}
