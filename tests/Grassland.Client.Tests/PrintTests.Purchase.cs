/*
 * Drives the server's purchase and credit-note flows end to end and checks what each document
 * prints. Every test builds its data inside server.Run, which hands the lambda a resolver c and
 * returns whatever the lambda returns. Documents are submitted through IServiceBase<T>. They are
 * then printed in one of two ways: Print.FromActionView resolves an action view model from its
 * assembly-qualified type name, and Print.Printed captures what a command prints. Each result is a
 * string array holding the stored document number followed by the printed lines, so index 2 is
 * always the title.
 */
using System;
using System.Data.Entity.Validation;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Grassland.Client.Tests
{
    public partial class PrintTests
    {
        /// <summary>
        /// Submits a purchase order, then a goods received note that receives part of it, and
        /// prints both from their action views.
        /// </summary>
        [Fact]
        public void PurchaseOrderAndGoodsReceivedNote_PrintFromTheirActionViewsWithTheLayoutsTheirTypesShip()
        {
            var printed = server.Run(c =>
            {
                // The order is submitted first because the note is built from the returned order's
                // Id and the Id of its single line.
                var order = c.Resolve<IServiceBase<PurchaseOrder>>().Submit(new PurchaseOrder
                {
                    VendorName = "Northwind Supplies",
                    PurchaseOrderLines = { new PurchaseOrderLine { No = 1, Item = "BOLT-8", Description = "Hex bolt", Quantity = 40, UnitValue = 0.25m } }
                });
                // The note receives 30 of the 40 bolts ordered and ties its line to the order line
                // through PurchaseOrderLineId.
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

            // Index 0 is the number prepended in the lambda and index 1 the report's name, so
            // order[2] is the title.
            var order = printed[0];
            Assert.Equal("Purchase Order", order[2]);
            Assert.Contains(order, x => x.Contains(order[0]) && x.Contains("Northwind Supplies"));
            // Columns are item, description, quantity and unit value joined by " | ". StartsWith
            // leaves any further columns unchecked.
            Assert.Contains(order, x => x.StartsWith("BOLT-8 | Hex bolt | 40 | 0.25"));
            // The total is 40 × 0.25 = 10.00, so the total row must end with that amount whatever
            // lies between.
            Assert.Contains(order, x => x.StartsWith("Total | ") && x.EndsWith("10.00"));
            var note = printed[1];
            Assert.Equal("Goods Received Note", note[2]);
            Assert.Contains(note, x => x.Contains(note[0]) && x.Contains("Northwind Supplies"));
            // The note's line must equal exactly these three columns, so no value column may
            // follow the quantity.
            Assert.Contains(note, x => x == "BOLT-8 | Hex bolt | 30");
        }

        /// <summary>
        /// Each kind of credit note prints with its own layout: a sales return as its screen (034 CreditNoteEditVM)
        /// prints it right after its save, a sales-protection note from its action view.
        /// </summary>
        [Fact]
        public void CreditNotes_PrintWithTheLayoutsOfTheirKinds()
        {
            var printed = server.Run(c =>
            {
                // The edit view model is resolved by type name and navigated to with the
                // CreditNoteNewV URI. Its Model and line collection are then reached only through
                // reflection.
                var edit = c.Resolve(Type.GetType("ObsaLin.Applications.CreditNoteEditVM, ObsaLin.Applications", true));
                ((INavigationAware)edit).OnNavigatedTo(new NavigationContext(null, new Uri("CreditNoteNewV", UriKind.Relative)));
                var sale = (CreditNote)edit.GetType().GetProperty("Model").GetValue(edit);
                sale.CustomerName = "First Customer";
                sale.BillTo = "1 Main Street";
                var lines = edit.GetType().GetProperty("CreditNoteLines").GetValue(edit);
                ((ICommand)lines.GetType().GetProperty("AddCommand").GetValue(lines)).Execute(null);
                var line = sale.CreditNoteLines.Single();
                // This line carries 2 chairs at 25 each, which the assertion on CH-1 checks.
                line.Item = "CH-1"; line.Description = "Chair"; line.Quantity = 2; line.UnitValue = 25m;
                // The save runs in a task whose end (postSave, which prints) is posted to the screen's context.
                var window = SynchronizationContext.Current;
                // The base SynchronizationContext queues posted callbacks to the thread pool, so
                // postSave can run while this thread polls. The earlier context is put back
                // afterwards.
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                // Print.Printed runs the action and returns what was printed during it.
                // saved.Single() expects exactly one printout from the save.
                var saved = Print.Printed(c, () =>
                {
                    ((ICommand)edit.GetType().GetProperty("SaveCommand").GetValue(edit)).Execute(null);
                    // Polls IsBusy every 50 ms for at most 200 tries, which is about 10 seconds,
                    // before leaving the loop.
                    for (var i = 0; i < 200 && (bool)edit.GetType().GetProperty("IsBusy").GetValue(edit); i++) Thread.Sleep(50);
                });
                SynchronizationContext.SetSynchronizationContext(window);
                // The sales-protection note is stored straight through the service rather than the
                // screen, then printed from its action view.
                var protection = c.Resolve<IServiceBase<CreditNote>>().Submit(new CreditNote
                {
                    Type = CreditNoteType.SalesProtection,
                    CustomerName = "Second Customer",
                    BillTo = "2 Main Street",
                    CreditNoteLines = { new CreditNoteLine { No = 1, Item = "TB-1", Description = "Table", Quantity = 1, UnitValue = 5m } }
                });
                return new[]
                {
                    new[] { sale.DocumentId }.Concat(saved.Single()).ToArray(),
                    new[] { protection.DocumentId }.Concat(Print.FromActionView(c, "ObsaLin.Applications.CreditNoteActionVM, ObsaLin.Applications", protection.Id)).ToArray()
                };
            });

            var sale = printed[0];
            // A sales return prints the title "Credit Note" and the protection note prints "Sales
            // Protection", each at index 2.
            Assert.Equal("Credit Note", sale[2]);
            Assert.Contains(sale, x => x.Contains(sale[0]) && x.Contains("First Customer"));
            // The row is 2 chairs at a unit value of 25.
            Assert.Contains(sale, x => x.StartsWith("CH-1 | Chair | 2 | 25"));
            var protection = printed[1];
            Assert.Equal("Sales Protection", protection[2]);
            Assert.Contains(protection, x => x.Contains(protection[0]) && x.Contains("Second Customer"));
        }

        /// <summary>A credit note its save refuses takes no number: the next one stored follows the last without a gap.</summary>
        [Fact]
        public void CreditNote_RefusedBySaveTakesNoNumber()
        {
            var run = server.Run(c =>
            {
                var notes = c.Resolve<IServiceBase<CreditNote>>();
                // The first note has both CustomerName and BillTo, so it is stored and numbered.
                var first = notes.Submit(new CreditNote { CustomerName = "First Customer", BillTo = "1 Main Street" });
                string refusal = null;
                // The second note lacks BillTo, so Submit throws. The two Single calls require
                // exactly one invalid entity carrying exactly one error.
                try { notes.Submit(new CreditNote { CustomerName = "Second Customer" }); }
                catch (DbEntityValidationException e) { refusal = e.EntityValidationErrors.Single().ValidationErrors.Single().ErrorMessage; }
                var next = notes.Submit(new CreditNote { CustomerName = "Third Customer", BillTo = "3 Main Street" });
                // Only the serials are compared, so the test does not depend on how the document
                // number is formatted.
                return Tuple.Create(refusal, first.Document.Serial, next.Document.Serial);
            });

            Assert.Equal("The BillTo field is required.", run.Item1);
            // Had the refused note used a serial, next would be first + 2. If first is 7, next
            // must be 8.
            Assert.Equal(run.Item2 + 1, run.Item3);
        }
    }
}
