/*
 * Returns sales summary rows with their branches for a whole-day date range, optionally limited to
 * one branch.
 */
using ObsaLin.Services;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Net.Http;
using System.Web.Http;

namespace Enterprise.AppServer.WebAPI
{
    [RoutePrefix("api/SalesSummary")]
    public class SalesSummaryController : ApiController
    {
        [Dependency]
        public SalesSummaryReportService SalesSummaryReportService { get; set; }
        
        public object GetReport(DateTime startDate, DateTime endDate, int branchId)
        {
            var start = startDate.Date;
            // The end bound is midnight after endDate and is exclusive, so the whole end day is
            // included whatever time of day the inputs carry.
            var end = endDate.Date.AddDays(1);
            var condition = string.Format("(it.Document.Date >= DATETIME'{0:yyyy-MM-dd HH:mm}' AND it.Document.Date < DATETIME'{1:yyyy-MM-dd HH:mm}')", start, end);
            // A branchId of 0 means all branches.
            if (branchId != 0)
            {
                condition = string.Format("(it.Document.Date >= DATETIME'{0:yyyy-MM-dd HH:mm}' AND it.Document.Date < DATETIME'{1:yyyy-MM-dd HH:mm}') AND (it.BranchId = {2})", start, end, branchId);
            }
            return SalesSummaryReportService.GetCollection(condition, new string[] { "Branch" });
        }

    }
}
