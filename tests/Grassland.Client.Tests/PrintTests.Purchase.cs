using System;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Xunit;

namespace Grassland.Client.Tests
{
    public partial class PrintTests
    {
        [Fact]
        public void PurchaseOrderAndGoodsReceivedNote_PrintFromTheirActionViewsWithTheLayoutsTheirTypesShip()
        {
            var printed = server.Run(c =>
            {
                var order = c.Resolve<IServiceBase<PurchaseOrder>>().Submit(new PurchaseOrder
                {
                    VendorName = "Northwind Supplies",
                    PurchaseOrderLines = { new PurchaseOrderLine { No = 1, Item = "BOLT-8", Description = "Hex bolt", Quantity = 40, UnitValue = 0.25m } }
                });
                var note = c.Resolve<IServiceBase<GoodsReceivedNote>>().Submit(new GoodsReceivedNote
                {
                    VendorName = "Northwind Supplies",
                    PurchaseOrderId = order.Id,
                    GoodsReceivedNoteLines = { new GoodsReceivedNoteLine { No = 1, Item = "BOLT-8", Description = "Hex bolt", Quantity = 30, PurchaseOrderLineId = order.PurchaseOrderLines.Single().Id } }
                });
                // Each: the document's number, then the printed lines (the report's name, its title, ...).
                return new[]
                {
                    new[] { order.DocumentId }.Concat(Print.FromActionView(c, "GarbeZo.Applications.PurchaseOrderActionVM, GarbeZo.Applications", order.Id)).ToArray(),
                    new[] { note.DocumentId }.Concat(Print.FromActionView(c, "GarbeZo.Applications.GoodsReceivedNoteActionVM, GarbeZo.Applications", note.Id)).ToArray()
                };
            });

            var order = printed[0];
            Assert.Equal("Purchase Order", order[2]);
            Assert.Contains(order, x => x.Contains(order[0]) && x.Contains("Northwind Supplies"));
            Assert.Contains(order, x => x.StartsWith("BOLT-8 | Hex bolt | 40 | 0.25"));
            Assert.Contains(order, x => x.StartsWith("Total | ") && x.EndsWith("10.00"));
            var note = printed[1];
            Assert.Equal("Goods Received Note", note[2]);
            Assert.Contains(note, x => x.Contains(note[0]) && x.Contains("Northwind Supplies"));
            Assert.Contains(note, x => x == "BOLT-8 | Hex bolt | 30");
        }

        [Fact]
        public void CreditNote_PrintsFromItsActionViewWithTheCreditNoteLayout()
        {
            var printed = server.Run(c =>
            {
                var note = c.Resolve<IServiceBase<CreditNote>>().Submit(new CreditNote
                {
                    CustomerName = "First Customer",
                    BillTo = "1 Main Street",
                    CreditNoteLines = { new CreditNoteLine { No = 1, Item = "CH-1", Description = "Chair", Quantity = 2, UnitValue = 25m } }
                });
                return new[] { note.DocumentId }.Concat(Print.FromActionView(c, "ObsaLin.Applications.CreditNoteActionVM, ObsaLin.Applications", note.Id)).ToArray();
            });

            Assert.Equal("Credit Note", printed[2]);
            Assert.Contains(printed, x => x.Contains(printed[0]) && x.Contains("First Customer"));
            Assert.Contains(printed, x => x.StartsWith("CH-1 | Chair | 2 | 25"));
        }
    }
}
