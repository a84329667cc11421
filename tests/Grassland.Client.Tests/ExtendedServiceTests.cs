/*
 * Checks that processing calls made from the client install reach the server install's hosts. Each
 * test first runs setup inside the server install's container, creating a product, a store, a
 * processed receipt and the document to process, and returns their ids. The client install then
 * resolves a proxy type by its assembly-qualified name and calls the process method with those
 * ids. A last server run reads back statuses and stock. Installs is the Hosts collection's shared
 * fixture, so both tests use the same two installs and the server's database.
 */
using System;
using System.Linq;
using System.ServiceModel;
using GarbeZo.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Xunit;

namespace Grassland.Client.Tests
{
    /// <summary>
    /// A client install's workflow steps (038's and 039's proxies, on the ExtendedEndPoint channel) reach
    /// the server install's hosts and are done there, on its database.
    /// </summary>
    [Collection("Hosts")]
    public class ExtendedServiceTests
    {
        private readonly Installs installs;

        /// <summary>
        /// xUnit injects the Hosts collection's fixture here.
        /// </summary>
        public ExtendedServiceTests(Installs installs)
        {
            this.installs = installs;
        }

        /// <summary>The server's yard holds 24 rope: an issue of 7 goes out, one of 30 is refused.</summary>
        [Fact]
        public void StockIssue_ProcessedThroughTheClientsProxy_MovesTheServersStock_AndARefusalReachesTheClient()
        {
            var ids = installs.Server.Run(c =>
            {
                // Quantities kept by store (a store's stock is checked only so).
                c.Resolve<IConfigurationManager>().Set<ERPConfiguration>().Configure(x => x.Inventory.QuantityStoring, StockQuantityStoring.Stock);
                var rope = c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = "ROPE", Name = "Rope", Type = ProductType.Physical });
                var yard = c.Resolve<IServiceBase<Store>>().Submit(new Store { Name = "Yard" });
                // Submits and processes a receipt of 24 rope into the yard, so the yard holds 24
                // before any issue.
                c.Resolve<IExtraStockReceiveService>().StockReceiveProcessed(c.Resolve<IServiceBase<StockReceive>>()
                    .Submit(new StockReceive { StoreId = yard.Id, StockReceiveLines = { new StockReceiveLine { ProductId = rope.Id, Item = "ROPE", Quantity = 24 } } }).Id);
                // Submits an issue without processing it and returns its Id; the processing is
                // done from the client.
                Func<double, int> issue = quantity => c.Resolve<IServiceBase<StockIssue>>()
                    .Submit(new StockIssue { StoreId = yard.Id, StockIssueLines = { new StockIssueLine { ProductId = rope.Id, Item = "ROPE", Quantity = quantity } } }).Id;
                // Order matters: index 0 is the product, 1 the issue of 7 and 2 the issue of 30.
                return new[] { rope.Id, issue(7), issue(30) };
            });

            // The ids are passed in as the second argument and reach the lambda as id.
            var answers = installs.Client.Run((c, id) =>
            {
                // Type.GetType with throwOnError true fails at once if the proxy type cannot be
                // loaded.
                var issues = (IExtraStockIssueService)c.Resolve(Type.GetType("GarbeZo.Client.StockIssueProxy, GarbeZo.Client", true));
                // A null result gives an empty status text.
                var processed = issues.StockIssueProcessed(id[1])?.Status.ToString();
                try
                {
                    // 30 is more than the 24 held, so this call is expected to fault, and the
                    // catch turns that into "refused".
                    return processed + " | " + issues.StockIssueProcessed(id[2])?.Status;
                }
                catch (FaultException)
                {
                    return processed + " | refused";
                }
            }, ids);

            Assert.Equal("Processed | refused", answers);
            // As the server sees it: the first issue Processed, the refused one still Open, and 24
            // - 7 = 17 left.
            Assert.Equal("Processed Open 17", installs.Server.Run((c, id) => string.Join(" ",
                c.Resolve<IServiceBase<StockIssue>>().GetItemById(id[1]).Status, c.Resolve<IServiceBase<StockIssue>>().GetItemById(id[2]).Status,
                c.Resolve<IServiceBase<Stock>>().GetCollection().Where(x => x.ProductId == id[0]).Sum(x => x.Quantity)), ids));
        }

        /// <summary>An indirect material issue note of 4 of the 10 steel held, processed through 039's proxy.</summary>
        [Fact]
        public void IndirectMaterialIssueNote_ProcessedThroughTheClientsProxy_MovesTheServersStock()
        {
            var ids = installs.Server.Run(c =>
            {
                c.Resolve<IConfigurationManager>().Set<ERPConfiguration>().Configure(x => x.Inventory.QuantityStoring, StockQuantityStoring.Stock);
                // Both Material and Physical flags are set on the raw material the note issues.
                var steel = c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = "STEEL", Name = "Steel", Type = ProductType.Material | ProductType.Physical });
                var shed = c.Resolve<IServiceBase<Store>>().Submit(new Store { Name = "Shed" });
                c.Resolve<IExtraStockReceiveService>().StockReceiveProcessed(c.Resolve<IServiceBase<StockReceive>>()
                    .Submit(new StockReceive { StoreId = shed.Id, StockReceiveLines = { new StockReceiveLine { ProductId = steel.Id, Item = "STEEL", Quantity = 10 } } }).Id);
                // Submitted only; processing is done through the client's proxy.
                var note = c.Resolve<IServiceBase<IndirectMaterialIssueNote>>().Submit(new IndirectMaterialIssueNote
                {
                    StoreId = shed.Id, IndirectMaterialIssueNoteLines = { new IndirectMaterialIssueNoteLine { No = 1, RawMaterialId = steel.Id, Quantity = 4 } }
                });
                return new[] { steel.Id, note.Id };
            });

            // Processes the note from the client through the proxy resolved by name.
            Assert.Equal("Processed", installs.Client.Run((c, id) => ((Grassland.MRP.Common.IExtraIndirectMaterialIssueNoteService)c.Resolve(
                Type.GetType("Grassland.MRP.Client.IndirectMaterialIssueNoteProxy, Grassland.MRP.Client", true))).IndirectMaterialIssueNoteProcessed(id)?.Status.ToString(), ids[1]));

            // 4 of the 10 left the shed, so 10 - 4 = 6 remain.
            Assert.Equal("Processed 6", installs.Server.Run((c, id) => c.Resolve<IServiceBase<IndirectMaterialIssueNote>>().GetItemById(id[1]).Status + " "
                + c.Resolve<IServiceBase<Stock>>().GetCollection().Where(x => x.ProductId == id[0]).Sum(x => x.Quantity), ids));
        }
    }
}
