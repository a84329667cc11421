/*
 * Checks stock documents end to end: processing a receive and then an issue, printing the
 * processed issue, and running the stock issues report for today. The first test processes
 * documents through each action view model's ProcessCommand, with the view model resolved by type
 * name and navigated to with an id query. The second test calls the IExtraStockReceiveService and
 * IExtraStockIssueService hooks directly. In both tests the receive is processed before the issue.
 * Printed output comes back as lines of " | "-separated columns, which are searched for the
 * document number, store, item and status.
 */
using System;
using System.Linq;
using System.Windows.Input;
using GarbeZo.Common;
using GarbeZo.Common.DocumentGeneration;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Grassland.Client.Tests
{
    public partial class PrintTests
    {
        /// <summary>
        /// 021's stock receive and stock issue action views, resolved as the shell's navigation resolves them,
        /// process their documents (the drills come into the store, two go out), and the issue prints as processed.
        /// </summary>
        [Fact]
        public void StockIssue_ProcessesAndPrintsFromItsActionView()
        {
            var printed = server.Run(c =>
            {
                // Both products are Physical, and every receive and issue below names the same
                // store.
                var drill = c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = "DRILL", Name = "Drill", Type = ProductType.Physical });
                var store = c.Resolve<IServiceBase<Store>>().Submit(new Store { Name = "Tool Store" });
                // 5 drills are received and 2 are issued, both against the same product and store.
                var receive = c.Resolve<IServiceBase<StockReceive>>().Submit(new StockReceive { StoreId = store.Id, StockReceiveLines = { new StockReceiveLine { ProductId = drill.Id, Item = "DRILL", Quantity = 5 } } });
                var issue = c.Resolve<IServiceBase<StockIssue>>().Submit(new StockIssue { StoreId = store.Id, StockIssueLines = { new StockIssueLine { ProductId = drill.Id, Item = "DRILL", Quantity = 2 } } });
                // Resolves the named action view model, navigates it to the document through the
                // id query parameter, and runs ProcessCommand on it.
                Action<string, int> process = (actionVM, id) =>
                {
                    var action = c.Resolve(Type.GetType("GarbeZo.Applications." + actionVM + ", GarbeZo.Applications", true));
                    ((INavigationAware)action).OnNavigatedTo(new NavigationContext(null, new Uri("ActionV?id=" + id, UriKind.Relative)));
                    ((ICommand)action.GetType().GetProperty("ProcessCommand").GetValue(action)).Execute(null);
                };
                // The receive is processed first, so the drills are in the store before two are
                // issued.
                process("StockReceiveActionVM", receive.Id);
                process("StockIssueActionVM", issue.Id);
                // The issue's DocumentId is prepended as printed[0], which the first assertion
                // looks for inside the header row.
                return new[] { issue.DocumentId }.Concat(Print.FromActionView(c, "GarbeZo.Applications.StockIssueActionVM, GarbeZo.Applications", issue.Id)).ToArray();
            });

            // Its plain number: an issue not processed prints as "*OPEN <number>*".
            Assert.Contains(printed, x => x.EndsWith(" | " + printed[0] + " | Tool Store"));
            // The issue line sets only Item, so the description column is empty and two spaces sit
            // between the separators.
            Assert.Contains(printed, x => x.StartsWith("DRILL |  | 2 |"));
        }

        /// <summary>
        /// Saves two issues, processes only one, and expects the report to list both with their
        /// line values and statuses.
        /// </summary>
        [Fact]
        public void StockIssuesReport_ListsEachIssueOfThePeriodWithItsLines()
        {
            var run = server.Run(c =>
            {
                var chair = c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = "CHAIR", Name = "Chair", Type = ProductType.Physical });
                var table = c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = "TABLE", Name = "Table", Type = ProductType.Physical });
                var store = c.Resolve<IServiceBase<Store>>().Submit(new Store { Name = "Back Store" });
                var issues = c.Resolve<IServiceBase<StockIssue>>();
                // The chair issue is 2 × 10 = 20 and stays open.
                var first = issues.Submit(new StockIssue { StoreId = store.Id, StockIssueLines = { new StockIssueLine { ProductId = chair.Id, Item = "CHAIR", Quantity = 2, UnitValue = 10m } } });
                // The table issue is 3 × 40 = 120 and is processed after the tables are received.
                var second = issues.Submit(new StockIssue { StoreId = store.Id, StockIssueLines = { new StockIssueLine { ProductId = table.Id, Item = "TABLE", Quantity = 3, UnitValue = 40m } } });
                // The tables are received into the store and issued; the chairs' issue is saved, never processed.
                var receives = c.Resolve<IServiceBase<StockReceive>>();
                ((IExtraStockReceiveService)receives).StockReceiveProcessed(receives.Submit(new StockReceive { StoreId = store.Id, StockReceiveLines = { new StockReceiveLine { ProductId = table.Id, Item = "TABLE", Quantity = 3 } } }).Id);
                ((IExtraStockIssueService)issues).StockIssueProcessed(second.Id);
                // 021 StockMenuVM's "Stock Issue Report" opens GenericReportGeneratorV with these; its Accept prints the chosen period (today).
                var query = new UriQuery { { "targetType", typeof(StockIssueReportGenerator).AssemblyQualifiedName }, { "documentType", "StockIssueReport" } };
                var report = c.Resolve(Type.GetType("GarbeZo.Applications.GenericReportGeneratorVM, GarbeZo.Applications", true));
                ((INavigationAware)report).OnNavigatedTo(new NavigationContext(null, new Uri("GenericReportGeneratorV" + query, UriKind.Relative)));
                return Tuple.Create(new[] { first.DocumentId, second.DocumentId },
                    Print.Printed(c, () => ((ICommand)report.GetType().GetProperty("AcceptCommand").GetValue(report)).Execute(null)));
            });

            // Accept must print exactly one report. With no number prepended here, index 1 is its
            // title.
            var printed = run.Item2.Single();
            Assert.Equal("Stock Issues Report", printed[1]);
            // The chair row carries value 2 × 10 = 20 and status Open, because that issue was
            // never processed.
            Assert.Contains(printed, x => x.StartsWith(run.Item1[0] + " | Back Store | CHAIR | 2 | 20") && x.EndsWith(" | Open"));
            // The table row carries value 3 × 40 = 120 and status Processed.
            Assert.Contains(printed, x => x.StartsWith(run.Item1[1] + " | Back Store | TABLE | 3 | 120") && x.EndsWith(" | Processed"));
        }
    }
}
