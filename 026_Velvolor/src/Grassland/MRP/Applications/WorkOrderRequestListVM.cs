/*
 * Lists work order requests in a grid, with WorkOrderRequestActionV as the action view. Each query
 * gets a Customer include and an Entity SQL predicate on Status. Navigating with a non-empty
 * Archive parameter switches the predicate from open requests to Closed or Canceled ones.
 */
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Infrastructure;
using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Grassland.Applications;
using Grassland.Foundation.DTO;
using System.Windows;
using Grassland.Enterprise.Domain.EnterpriseData;
using Grassland.Enterprise.Domain;
using System.Data.Entity.Utilities;
using Grassland.MRP.Common;
using GarbeZo.Common;
using System.Diagnostics.Contracts;
using Grassland.Business;

namespace Grassland.MRP.Applications
{
    public class WorkOrderRequestListVM : ListVM<WorkOrderRequest>
    {
        /// <summary>
        /// Only OnNavigatedTo sets this, and only to true; nothing here sets it back to false.
        /// </summary>
        bool archive = false;
        public WorkOrderRequestListVM()
            : base(actionView: typeof(WorkOrderRequestActionV))
        {
            SetColumn(x => x.Document.DocumentId)
             .SetColumn(x => x.Date)
             .SetColumn(x => x.CustomerName)
                .SetColumn(x => x.Audit.UpdatedDate, "Last Update", false, 0, null, null, null,
                    DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120));
        }
        protected override Foundation.DTO.QueryModel processQuery(Foundation.DTO.QueryModel model)
        {
            var query = base.processQuery(model);
             // This assignment replaces any includes that the base processQuery set.
             query.Includes = new string[] { "Customer" };

            // Archive shows Closed or Canceled requests; otherwise both statuses are excluded,
            // so the two views never overlap.
            if (archive)
                query.AdditionalPredicate = "it.Status = " + ESQLHelper.EnumQuery.GetFullName(WorkOrderRequestStatus.Closed)
                    + " OR (it.Status = " + ESQLHelper.EnumQuery.GetFullName(WorkOrderRequestStatus.Canceled) + String.Format(")");
            else
                query.AdditionalPredicate = "it.Status != " + ESQLHelper.EnumQuery.GetFullName(WorkOrderRequestStatus.Closed)
                    + " AND (it.Status != " + ESQLHelper.EnumQuery.GetFullName(WorkOrderRequestStatus.Canceled) + String.Format(")");
            return query;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A null context returns early, and the base navigation handler is not called.
            if (navigationContext == null)
                return;

            // Any non-empty value turns archive on, and it is set before the base call so it holds
            // for whatever the base does next.
            if (!string.IsNullOrEmpty(navigationContext.Parameters["Archive"]))
                archive = true;

            base.OnNavigatedTo(navigationContext);
        }
    }
}
