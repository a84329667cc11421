/*
 * Computes every dashboard figure in one call to Start, which callers run after setting the
 * filter's dates. It reads the period's sales summary rows and receipts and buckets both by
 * calendar month into chart points. It ranks products by invoiced value, then derives the total
 * and monthly average from the chart points. The container fills the three services through their
 * Dependency attributes, and one change notice for all properties refreshes the bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    /// <summary>
    /// The sales dashboard over the filter's dates: per month the invoiced (credit) sales, the sales
    /// paid at the counter (cash and sales bills), the credit notes (as a negative amount) and the
    /// receipts; the five best-selling products; the total sales and the average per month.
    /// </summary>
    public class DashboardVM : NotificationObject
    {
        public DashboardVM()
        {
            this.DateTimeFilter = new DateTimeFilterVM();
            this.Sales = new List<DashboardChartDataPoint>();
            this.SalesProduct = new List<Tuple<string, double>>();
        }

        [Dependency]
        public IServiceBase<SalesSummaryReportItem> SalesSummaryReportItems { get; set; }

        [Dependency]
        public IServiceBase<InventorySalesReportItem> InventorySalesReportItems { get; set; }

        [Dependency]
        public IServiceBase<Receipt> Receipts { get; set; }

        public DateTimeFilterVM DateTimeFilter { get; set; }

        public List<DashboardChartDataPoint> Sales { get; private set; }

        public List<Tuple<string, double>> SalesProduct { get; private set; }

        public decimal? Total { get; private set; }

        public decimal? Average { get; private set; }

        public void Start()
        {
            var from = this.DateTimeFilter.FromDate;
            var to = this.DateTimeFilter.ToDate;
            var query = new QueryModel { StartDate = from, EndDate = to };
            // Canceled rows are dropped, then only the first row of each type and document id is
            // kept, so a document listed in several rows counts once.
            var documents = this.SalesSummaryReportItems.Query(query).List.Where(x => !x.Canceled).GroupBy(x => new { x.Type, x.DocumentId }).Select(x => x.First()).ToList();
            var receipts = this.Receipts.GetCollection().Where(x => x.Document.Date >= from && x.Document.Date <= to).ToList();

            // Only months with a document or receipt get a point: activity in March and May and
            // none in April gives two points, March then May.
            var months = documents.Select(x => new DateTime(x.DocumentDate.Year, x.DocumentDate.Month, 1))
                .Concat(receipts.Select(x => new DateTime(x.Document.Date.Year, x.Document.Date.Month, 1))).Distinct().OrderBy(x => x);
            Func<DateTime, DateTime, bool> inMonth = (date, month) => date.Year == month.Year && date.Month == month.Month;
            // The label uses the current culture's month name; credit notes are negated so they
            // plot below zero.
            this.Sales = months.Select(m => new DashboardChartDataPoint(m.ToString("MMMM yyyy"),
                documents.Where(x => x.Type == "Invoice" && inMonth(x.DocumentDate, m)).Sum(x => x.TotalValue),
                documents.Where(x => (x.Type == "Cash Bill" || x.Type == "Sales Bill") && inMonth(x.DocumentDate, m)).Sum(x => x.TotalValue),
                -documents.Where(x => x.Type == "Credit Note" && inMonth(x.DocumentDate, m)).Sum(x => x.TotalValue),
                receipts.Where(x => inMonth(x.Document.Date, m)).Sum(x => x.Currency.Total))).ToList();

            // Example: one product sold as 2 at 10 and 1 at 10 sums to 30; only the five largest
            // sums are kept.
            this.SalesProduct = this.InventorySalesReportItems.Query(query).List
                .GroupBy(x => x.Name)
                .Select(x => new Tuple<string, double>(x.Key, (double)x.Sum(y => y.UnitPrice * (decimal)y.QuantityInvoiced)))
                .OrderByDescending(x => x.Item2).Take(5).ToList();

            this.Total = this.Sales.Sum(x => x.SalesExcludePaid + x.Paid);
            // The average divides by active months only, so a Total of 3000 over two points gives
            // 1500; with no points it is 0 rather than a division by zero.
            this.Average = this.Sales.Any() ? this.Total / this.Sales.Count : 0;
            // An empty property name tells bindings that every property changed.
            this.RaisePropertyChanged(string.Empty);
        }
    }
}
