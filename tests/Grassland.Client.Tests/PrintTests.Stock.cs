using System;
using System.Linq;
using System.Windows.Input;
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
        [Fact]
        public void StockIssuesReport_ListsEachIssueOfThePeriodWithItsLines()
        {
            var run = server.Run(c =>
            {
                var chair = c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = "CHAIR", Name = "Chair", Type = ProductType.Physical });
                var table = c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = "TABLE", Name = "Table", Type = ProductType.Physical });
                var store = c.Resolve<IServiceBase<Store>>().Submit(new Store { Name = "Back Store" });
                var issues = c.Resolve<IServiceBase<StockIssue>>();
                var first = issues.Submit(new StockIssue { StoreId = store.Id, StockIssueLines = { new StockIssueLine { ProductId = chair.Id, Item = "CHAIR", Quantity = 2, UnitValue = 10m } } });
                var second = issues.Submit(new StockIssue { StoreId = store.Id, StockIssueLines = { new StockIssueLine { ProductId = table.Id, Item = "TABLE", Quantity = 3, UnitValue = 40m } } });
                // 021 StockMenuVM's "Stock Issue Report" opens GenericReportGeneratorV with these; its Accept prints the chosen period (today).
                var query = new UriQuery { { "targetType", typeof(StockIssueReportGenerator).AssemblyQualifiedName }, { "documentType", "StockIssueReport" } };
                var report = c.Resolve(Type.GetType("GarbeZo.Applications.GenericReportGeneratorVM, GarbeZo.Applications", true));
                ((INavigationAware)report).OnNavigatedTo(new NavigationContext(null, new Uri("GenericReportGeneratorV" + query, UriKind.Relative)));
                return Tuple.Create(new[] { first.DocumentId, second.DocumentId },
                    Print.Printed(c, () => ((ICommand)report.GetType().GetProperty("AcceptCommand").GetValue(report)).Execute(null)));
            });

            var printed = run.Item2.Single();
            Assert.Equal("Stock Issues Report", printed[1]);
            Assert.Contains(printed, x => x.StartsWith(run.Item1[0] + " | Back Store | CHAIR | 2 | 20"));
            Assert.Contains(printed, x => x.StartsWith(run.Item1[1] + " | Back Store | TABLE | 3 | 120"));
        }
    }
}
