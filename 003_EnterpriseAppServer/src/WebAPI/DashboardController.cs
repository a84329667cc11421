/*
 * Reports point-of-sale figures per branch and per day over a date range, loading sales bills
 * through an injected service with a text filter and grouping them in memory.
 */
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using System.Web.Http;
using System.Linq.Expressions;

namespace Enterprise.AppServer.WebAPI
{
    [RoutePrefix("api/Dashboard")]
    public class DashboardController : ApiController
    {
        [Dependency]
        public IServiceBase<SalesBill> SalesBills { get; set; }
        [Route("POSSales")]
        public object GetPOSSales(DateTime startDate, DateTime endDate, int branchId)
        {
            var start = startDate.Date;
            // The end is midnight after endDate, compared with <, so 1 March to 3 March covers all
            // three days.
            var end = endDate.Date.AddDays(1);
            var condition = $"(it.Document.Date >= DATETIME'{start:yyyy-MM-dd HH:mm}' AND it.Document.Date < DATETIME'{end:yyyy-MM-dd HH:mm}')";

            // A branchId of zero keeps the date filter only, so every branch is returned.
            if (branchId != 0)
            {
                condition = $"(it.Document.Date >= DATETIME'{start:yyyy-MM-dd HH:mm}' AND it.Document.Date < DATETIME'{end:yyyy-MM-dd HH:mm}') AND (it.BranchId = {branchId})";
            }


            var bills = SalesBills.GetCollection(condition, nameof(SalesBill.Branch));

            // Bills are grouped by branch, then by calendar day; Total sums only Paid bills, while
            // AverageOrder divides the sum over all bills by the day's count, which is never zero
            // for a group.
            return bills.OrderBy(x => x.Document.DocumentId).GroupBy(x => x.BranchId).Select(x => new {
                Id = x.Key,
                Name = x.First().Branch.Name,
                Bills = x.GroupBy(y => y.Date.Date).Select(y => new
                {
                    DateTime = y.First().Document.Date,
                    BillIdStart = y.OrderBy(z => z.Document.DocumentId).First().Document.DocumentId,
                    BillIdEnd = y.OrderBy(z => z.Document.DocumentId).Last().Document.DocumentId,
                    Total = y.Where(z=>z.Status == SalesBillStatus.Paid).Sum(z=>z.Currency.Total),
                    Orders = y.Count(),
                    Customers = y.Where(z => z.Status == SalesBillStatus.Void).Count(),
                    AverageOrder = y.Sum(z=>z.Currency.Total) / y.Count()
                }).ToList()
            }).ToList();
        }
    }
}
