/*
 * Tests that processing a stock issue fails as a whole when one drill serial cannot be taken. A
 * shared helper holds 15 nuts and two serial-tracked drills in a new store, and builds an issue of
 * 2 nuts followed by one drill line per serial list. It then asserts that processing throws an
 * ApplicationException naming the serial, and that the quantities, held serials and stock-issue
 * transactions are all unchanged. The two facts call the helper with a held serial named on two
 * lines, and with a serial the store lacks while unrestricted checkout is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using GarbeZo.Services;
using Xunit;

namespace ObsaLin.Services.Tests
{
    public partial class ObsaLinServiceTests
    {
        /// <summary>
        /// Processes a stock issue of 2 of 15 nuts and one drill line per serial list (drills DRL-1 and DRL-2 held),
        /// as the stock issue screen's Process does; asserts it is refused for the serial and posts no line.
        /// </summary>
        void AssertIssueRefusedBeforeAnyLinePosts(string code, string serial, params string[][] drillLines)
        {
            KeepStockPerStore();
            // The caller's code names the store and prefixes the item codes, keeping each caller's
            // records apart.
            var store = Save(new Store { Name = code });
            var nuts = Save(new Product { ItemCode = code + "-NUT", Name = "Nut", TypicalUnit = "PCS", Type = ProductType.Physical });
            var drills = Save(new Product { ItemCode = code + "-DRILL", Name = "Drill", TypicalUnit = "PCS", Type = ProductType.Physical });
            var stocks = container.Resolve<StockService>();
            stocks.Buy(nuts, new StockUnit { Quantity = 15, UnitValue = 1m, StoreId = store.Id }, new EntityLink());
            stocks.Buy(drills, new StockUnit { Quantity = 2, UnitValue = 80m, StoreId = store.Id, Serials = new List<string> { "DRL-1", "DRL-2" } }, new EntityLink());
            var issue = new StockIssue { StoreId = store.Id, StockIssueLines = { new StockIssueLine { ProductId = nuts.Id, Quantity = 2, Unit = "PCS" } } };
            foreach (var serials in drillLines)
            {
                // The quantity is the number of serials listed, so ["DRL-1"] issues one drill.
                var drill = new StockIssueLine { ProductId = drills.Id, Quantity = serials.Length, Unit = "PCS" };
                drill.Dynamic.SetProperty("Serials", serials.ToList());
                drill.Dynamic.Serialize();
                issue.StockIssueLines.Add(drill);
            }
            issue = Save(issue);

            // The message must end with the serial that could not be taken.
            Assert.Equal("Can not find Stock with particular serial: " + serial, Assert.Throws<ApplicationException>(() => container.Resolve<StockIssueService>().StockIssueProcessed(issue.Id)).Message);

            // The nut line comes first, so if it had posted before the refusal the quantity would
            // read 13 instead of 15.
            Assert.Equal(15, stocks.GetCollection($"it.ProductId = {nuts.Id}").Single().Quantity);
            // Both drill serials must still be held. They are sorted so the comparison does not
            // depend on storage order.
            Assert.Equal(new[] { "DRL-1", "DRL-2" }, stocks.GetCollection($"it.ProductId = {drills.Id}", "Serials").SelectMany(x => x.Serials).Select(x => x.Serial).OrderBy(x => x));
            // No stock-issue transaction may exist for either product.
            Assert.Empty(container.Resolve<IServiceBase<StockTransaction>>().GetCollection($"it.ProductId = {nuts.Id} OR it.ProductId = {drills.Id}").Where(x => x.TransactionType == StockTransactionType.StockIssue));
        }

        [Fact]
        public void AStockIssueNamingOneHeldSerialTwice_IsRefusedBeforeAnyLinePosts()
        {
            // The store holds DRL-1 once, but two lines each name it.
            AssertIssueRefusedBeforeAnyLinePosts("TWICE", "DRL-1", new[] { "DRL-1" }, new[] { "DRL-1" });
        }

        [Fact]
        public void WithUnrestrictedCheckout_AStockIssueOfASerialTheStoreDoesNotHold_IsRefusedBeforeAnyLinePosts()
        {
            // The finally block turns the setting off again even when the assertion fails, so
            // other tests using the same settings see it off.
            settings.Set<EnterpriseConfiguration>().Configure(x => x.Serial.UnrestrictedCheckout, true);
            try
            {
                AssertIssueRefusedBeforeAnyLinePosts("LOOSE", "DRL-9", new[] { "DRL-9" });
            }
            finally
            {
                settings.Set<EnterpriseConfiguration>().Configure(x => x.Serial.UnrestrictedCheckout, false);
            }
        }
    }
}
