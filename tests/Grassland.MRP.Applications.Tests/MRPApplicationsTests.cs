/*
 * Tests the MRP view models for work orders, work sheets, material issue and return notes, bills
 * of materials and substitutions against the in-memory fakes. Each test sets the services through
 * properties, navigates to the view model with a relative URI, and checks the models it changes. A
 * URI query such as ?id=1 makes the view model load that record from its Store. The tests open new
 * records with a URI that has no id.
 */
using System;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Grassland.MRP.Applications.Tests
{
    public class MRPApplicationsTests
    {
        /// <summary>
        /// The navigation service is null, so the context carries only the URI and its query.
        /// </summary>
        static NavigationContext Open(string uri) => new NavigationContext(null, new Uri(uri, UriKind.Relative));

        /// <summary>
        /// Codes, names and product Id all follow the id: id 2 gives ItemCode "M2", name "Material
        /// 2" and product Id 2.
        /// </summary>
        static WorkOrderLine WorkOrderLine(int id, double quantity) =>
            new WorkOrderLine
            {
                Id = id, ItemCode = "M" + id, Name = "Material " + id, Unit = "kg", Quantity = quantity,
                BillOfMaterialLine = new BillOfMaterialLine { Material = new Material { Product = new Product { Id = id } } }
            };

        [Fact]
        public void WorkOrderEdit_QuantityScalesTheBillLines_AndLinesWithoutABillLineKeepTheirs()
        {
            var order = new WorkOrder { Id = 1, Quantity = 2 };
            order.WorkOrderLines.Add(new WorkOrderLine { No = 1, Order = 1, BillOfMaterialLine = new BillOfMaterialLine { Quantity = 2.5 } });
            order.WorkOrderLines.Add(new WorkOrderLine { No = 2, Order = 2, Quantity = 7 });
            var edit = new WorkOrderEditVM { Service = new Store<WorkOrder> { order }, WorkOrderLines = new WorkOrderLinesVM() };

            // On load, the order quantity 2 times the bill line's 2.5 gives 5. The second line has
            // no bill line and keeps its 7.
            edit.OnNavigatedTo(Open("WorkOrderEditV?id=1"));
            Assert.Equal(new double?[] { 5, 7 }, edit.WorkOrderLines.Lines.Select(x => x.Model.Quantity));

            // Quantity 4 rescales the bill line to 4 × 2.5 = 10 on the order's own lines. The line
            // without a bill line stays at 7.
            edit.Quantity = 4;
            Assert.Equal(new double?[] { 10, 7 }, order.WorkOrderLines.Select(x => x.Quantity));
        }

        /// <summary>A new order is stored Confirmed, not as the 0 status, Cancelled.</summary>
        [Fact]
        public void WorkOrderEdit_ANewOrderIsSavedConfirmed()
        {
            var store = new Store<WorkOrder>();
            var edit = new WorkOrderEditVM { Service = store, WorkOrderLines = new WorkOrderLinesVM() };
            edit.OnNavigatedTo(Open("WorkOrderEditV"));

            // The save's continuation is posted to the current context, here the thread pool's.
            var window = System.Threading.SynchronizationContext.Current;
            // A plain SynchronizationContext posts to the thread pool. The previous context is
            // restored right after Execute.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Threading.SynchronizationContext());
            edit.SaveCommand.Execute(null);
            System.Threading.SynchronizationContext.SetSynchronizationContext(window);
            // Polls up to 100 times at 50 ms, about 5 seconds, until the save reaches the store.
            for (var i = 0; i < 100 && store.Count == 0; i++) System.Threading.Thread.Sleep(50);

            Assert.Equal(WorkOrderStatus.Confirmed, store.Single().Status);
        }

        [Fact]
        public void WorkOrderLines_AddNumbersOnePastTheNumberedLines_RemoveRenumbersTheRest()
        {
            var order = new WorkOrder();
            var lines = new WorkOrderLinesVM { Model = order };
            lines.AddCommand.Execute(null);
            lines.AddCommand.Execute(null);
            lines.AddCommand.Execute(null);
            // Gives the three added lines Order 0, 1 and 2 by hand before removing one.
            for (int i = 0; i < 3; i++) order.WorkOrderLines[i].Order = i;

            // Removing the first line renumbers the remaining two to 1 and 2.
            lines.RemoveCommand.Execute(lines.Lines[0]);

            Assert.Equal(new int?[] { 1, 2 }, order.WorkOrderLines.Select(x => x.No));
            Assert.Equal(2, lines.Lines.Count);
        }

        [Fact]
        public void WorkOrder_ProducedCountsApprovedWorkSheetsOnly()
        {
            var order = new WorkOrder { Id = 3 };
            // Only the two Confirmed sheets count: 10 + 5 = 15. The Closed 7 is left out.
            order.WorkSheets.Add(new WorkSheet { Status = WorkSheetStatus.Confirmed, Quantity = 10 });
            order.WorkSheets.Add(new WorkSheet { Status = WorkSheetStatus.Confirmed, Quantity = 5 });
            order.WorkSheets.Add(new WorkSheet { Status = WorkSheetStatus.Closed, Quantity = 7 });
            var vm = new WorkOrderVM { Service = new Store<WorkOrder> { order } };

            vm.OnNavigatedTo(Open("WorkOrderV?id=3"));

            Assert.Equal(15, vm.QuantityProduced);
        }

        [Fact]
        public void WorkSheetEdit_PickingAWorkOrderTakesItsIdAndNumber_AndCountsItsReportedOffSheetsAndTheBalance()
        {
            var order = new WorkOrder { Id = 4, Quantity = 100 };
            order.Document.DocumentId = "WO-4";
            order.WorkSheets.Add(new WorkSheet { Status = WorkSheetStatus.Closed, Quantity = 30 });
            order.WorkSheets.Add(new WorkSheet { Status = WorkSheetStatus.Closed, Quantity = 20 });
            order.WorkSheets.Add(new WorkSheet { Status = WorkSheetStatus.Confirmed, Quantity = 40 });
            var edit = new WorkSheetEditVM { Service = new Store<WorkSheet>(), WOSearch = Search.WorkOrders(new Store<WorkOrder> { order }) };
            edit.OnNavigatedTo(Open("WorkSheetEditV"));

            // Picking the order copies its Id and document number. Only Closed sheets count here:
            // 30 + 20 = 50 produced and 100 − 50 = 50 balance. The Confirmed 40 is left out.
            edit.SelectedWorkOrder = order;

            Assert.Equal(50, edit.Model.QuantityProduced);
            Assert.Equal(50, edit.Model.QuantityBalance);
            Assert.Equal(4, edit.Model.WorkOrderId);
            Assert.Equal("WO-4", edit.Model.WOID);
        }

        [Fact]
        public void MINLines_BalanceLeavesOutProcessedIssuesAndReturns_AndTheLineOffersItsMaterialThenSubstitutesWithStock()
        {
            var main = new Product { Id = 1, Name = "Steel" };
            var substitute = new Product { Id = 2, Name = "Alloy" };
            var material = new Material { Product = main };
            material.Substitutions.Add(new MaterialSubstitution { Product = substitute });
            var woLine = WorkOrderLine(9, 100);
            woLine.BillOfMaterialLine.Material = material;
            // Only Processed notes count toward the balance: 100 − 40 issued − 10 returned = 50.
            // The Canceled 25 is ignored.
            woLine.MaterialIssueNoteLines.Add(new MaterialIssueNoteLine { Quantity = 40, MaterialIssueNote = new MaterialIssueNote { Status = MaterialIssueNoteStatus.Processed } });
            woLine.MaterialIssueNoteLines.Add(new MaterialIssueNoteLine { Quantity = 25, MaterialIssueNote = new MaterialIssueNote { Status = MaterialIssueNoteStatus.Canceled } });
            woLine.MaterialReturnNoteLines.Add(new MaterialReturnNoteLine { Quantity = 10, MaterialReturnNote = new MaterialReturnNote { Status = MaterialReturnNoteStatus.Processed } });
            // Product 1 has units of 5 and 2.5, totalling 7.5. Product 2 has one unit at the
            // default quantity, 0.
            var stock = new Stock { new StockUnit { ProductId = 1, Quantity = 5 }, new StockUnit { ProductId = 1, Quantity = 2.5 }, new StockUnit { ProductId = 2 } };
            var lines = new MINLinesVM { WorkOrderLines = new Store<WorkOrderLine> { woLine }, StockUnits = stock, Model = new MaterialIssueNote() };

            var line = lines.CreateLine(woLine);

            Assert.Equal(50, line.Model.QuantityBalance);
            Assert.Equal(50, line.Model.Quantity);
            // The main material comes first, then its substitute, each with its stock total.
            Assert.Equal(new[] { "Steel:7.5", "Alloy:0" }, line.RawMaterialSelection.Select(x => x.RawMaterial.Name + ":" + x.Quantity));
            // The line starts on the main material, product 1.
            Assert.Equal(1, line.Model.RawMaterialId);
        }

        [Fact]
        public void MINEdit_PickingAWorkOrderAddsALinePerOrderLine_ClearingItEmptiesTheNote()
        {
            var order = new WorkOrder { Id = 5 };
            order.Document.DocumentId = "WO-5";
            order.WorkOrderLines.Add(WorkOrderLine(1, 3));
            order.WorkOrderLines.Add(WorkOrderLine(2, 4));
            var edit = new MINEditVM
            {
                Service = new Store<MaterialIssueNote>(),
                WOSearch = Search.WorkOrders(new Store<WorkOrder> { order }),
                MINLines = new MINLinesVM { WorkOrderLines = new Store<WorkOrderLine>(order.WorkOrderLines), StockUnits = new Stock() }
            };
            edit.OnNavigatedTo(Open("MINEditV"));

            // Picking the order adds one note line per order line, in order: M1, then M2.
            edit.SelectedWorkOrder = order;
            Assert.Equal(5, edit.Model.WorkOrderId);
            Assert.Equal("WO-5", edit.Model.WOID);
            Assert.Equal(new[] { "M1", "M2" }, edit.MINLines.Lines.Select(x => x.Model.ItemCode));

            // Clearing the selection must empty both the note's lines and the view's lines.
            edit.SelectedWorkOrder = null;
            Assert.Empty(edit.Model.MaterialIssueNoteLines);
            Assert.Empty(edit.MINLines.Lines);
        }

        [Fact]
        public void MRNEdit_PickingAnotherWorkOrderReplacesTheLines()
        {
            var first = new WorkOrder { Id = 1 };
            first.WorkOrderLines.Add(WorkOrderLine(1, 3));
            var second = new WorkOrder { Id = 2 };
            second.WorkOrderLines.Add(WorkOrderLine(2, 4));
            var edit = new MRNEditVM
            {
                Service = new Store<MaterialReturnNote>(),
                WOSearch = Search.WorkOrders(new Store<WorkOrder> { first, second }),
                MRNLines = new MRNLinesVM { WorkOrderLines = new Store<WorkOrderLine>(), StockUnits = new Stock() }
            };
            edit.OnNavigatedTo(Open("MRNEditV"));

            edit.SelectedWorkOrder = first;
            // Picking a second order replaces the first order's lines instead of adding to them.
            edit.SelectedWorkOrder = second;
            Assert.Equal(new[] { "M2" }, edit.Model.MaterialReturnNoteLines.Select(x => x.ItemCode));
            Assert.Equal(new[] { "M2" }, edit.MRNLines.Lines.Select(x => x.Model.ItemCode));
        }

        [Fact]
        public void MRNLines_IssuedCountsProcessedIssueNotesOnly_AndRemoveKeepsTheNoteInStep()
        {
            var woLine = WorkOrderLine(6, 12);
            // Only the Processed issue of 8 counts as issued; the Open 3 is left out. The required
            // quantity 12 comes from the order line.
            woLine.MaterialIssueNoteLines.Add(new MaterialIssueNoteLine { Quantity = 8, MaterialIssueNote = new MaterialIssueNote { Status = MaterialIssueNoteStatus.Processed } });
            woLine.MaterialIssueNoteLines.Add(new MaterialIssueNoteLine { Quantity = 3, MaterialIssueNote = new MaterialIssueNote { Status = MaterialIssueNoteStatus.Open } });
            var note = new MaterialReturnNote();
            var lines = new MRNLinesVM { Model = note };

            var line = lines.CreateLine(woLine);
            // A second line, M7, is numbered 2. Removing the first line should renumber M7 to 1 on
            // the note.
            lines.CreateLine(WorkOrderLine(7, 1));
            Assert.Equal(8, line.Model.QuantityIssued);
            Assert.Equal(12, line.Model.QuantityRequired);

            lines.RemoveCommand.Execute(line);
            Assert.Equal(new int?[] { 1 }, note.MaterialReturnNoteLines.Select(x => x.No));
            Assert.Equal("M7", lines.Lines.Single().Model.ItemCode);
        }

        [Fact]
        public void IMINLine_PickingARawMaterialFillsTheLineAndSumsItsStock_ClearingBlanksIt()
        {
            // Two stock units for product 3: 4 + 1.5 = 5.5.
            var line = new IMINLineVM(new IndirectMaterialIssueNoteLine(), new Stock { new StockUnit { ProductId = 3, Quantity = 4 }, new StockUnit { ProductId = 3, Quantity = 1.5 } });

            line.SelectedRawMaterial = new Product { Id = 3, Name = "Glue", TypicalUnit = "l" };
            Assert.Equal(5.5, line.StockQuantity);
            Assert.Equal("l", line.Model.Unit);

            // Clearing the raw material blanks the line's name to an empty string.
            line.SelectedRawMaterial = null;
            Assert.Equal("", line.Model.Name);
        }

        [Fact]
        public void BOMLines_CreateLineCopiesTheMaterial_ClearingTheMaterialBlanksTheLine()
        {
            var bill = new BillOfMaterial();
            var lines = new BOMLinesVM(null) { Model = bill };

            var line = lines.CreateLine(new Material { Id = 8, Name = "Resin", Unit = "kg" });
            // The first line copies the material's Id, name and unit and is numbered 1.
            Assert.Equal(new object[] { 8, "Resin", "kg", 1 }, new object[] { line.Model.MaterialId, line.Model.Name, line.Model.Unit, line.Model.No });

            line.SelectedMaterial = null;
            Assert.Equal("", line.Model.Name);
        }

        /// <summary>
        /// Local settings with IsStandalone true and every other value at its default. Save and
        /// Reset do nothing.
        /// </summary>
        class Machine : Grassland.Foundation.ILocalSettingsManager
        {
            public double WinLeft { get; set; } public double WinTop { get; set; } public double WinHeight { get; set; }
            public double WinWidth { get; set; } public int WinState { get; set; } public bool KeepLogIn { get; set; }
            public string User { get; set; } public string Password { get; set; } public string ServerAddress { get; set; }
            public string Title { get; set; } public bool IsClient { get; set; } public bool IsServer { get; set; }
            public bool IsHideWhenMinimized { get; set; } public bool IsStandalone { get; set; } = true; public bool IsSingleUser { get; set; }
            public bool NoAuthentication { get; set; } public bool ShowOnlineResource { get; set; } public string DataDirectoryPath { get; set; }
            public string Email { get; set; } public string CompanyName { get; set; } public string ProductCode { get; set; }
            public DateTime StartDate { get; set; } public string CurrentDataFolder { get; set; }
            public void Save() { }
            public void Reset() { }
        }

        /// <summary>
        /// A standalone install: the tab's service is 028's, as MRPModule registers it. Initialize
        /// also names the WPF menu views, which Mono cannot load, so only its service part is run.
        /// </summary>
        [Fact]
        public void MINTab_GetsTheMaterialIssueNoteServiceTheModuleRegisters()
        {
            // Registers what resolving MRPModule needs. The guard and both managers resolve to
            // null, and the open generic IServiceBase<> maps to ServiceBase<>.
            var c = new UnityContainer();
            c.RegisterInstance<IRegionManager>(new RegionManager())
                .RegisterInstance<Microsoft.Practices.Prism.Events.IEventAggregator>(new Microsoft.Practices.Prism.Events.EventAggregator())
                .RegisterInstance<Grassland.Foundation.ILocalSettingsManager>(new Machine())
                .RegisterFactory<Grassland.Foundation.IGrasslandSecurityGuard>(_ => null)
                .RegisterFactory<Grassland.Foundation.ILicenseManager>(_ => null)
                .RegisterFactory<Grassland.Foundation.IGrasslandAuthenticationManager>(_ => null)
                .RegisterType(typeof(Grassland.Foundation.IServiceBase<>), typeof(Grassland.Services.ServiceBase<>));
            var module = c.Resolve<MRPModule>();
            // Invokes the module's non-public registerServices through reflection, so only service
            // registration runs.
            typeof(MRPModule).GetMethod("registerServices", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(module, null);

            Assert.IsType<Grassland.MRP.Services.MaterialIssueNoteService>(c.Resolve<MINTabVM>().MaterialIssueNoteService);
        }

        /// <summary>
        /// A note that could not be loaded (no Model) offers no process or cancel, even to a user
        /// with both rights.
        /// </summary>
        [Fact]
        public void NoteActions_WithNoNoteLoaded_OfferNeitherProcessNorCancel()
        {
            // Every right is granted, so a disabled command can only come from the missing Model.
            var imin = new IMINActionVM { SecurityGuard = new Guard() };
            var min = new MINActionVM { SecurityGuard = new Guard() };
            var mrn = new MRNActionVM { SecurityGuard = new Guard() };

            Assert.False(imin.CancelCommand.CanExecute(null));
            Assert.Equal(new[] { false, false, false, false },
                new[] { min.ProcessCommand, min.CancelCommand, mrn.ProcessCommand, mrn.CancelCommand }.Select(x => x.CanExecute(null)));
        }

        [Fact]
        public void MaterialSubstitutions_PickingAProductSetsTheSubstitute_RemoveDropsItFromTheMaterial()
        {
            var material = new Material();
            var substitutions = new MaterialSubstitutionsVM { Model = material };
            // Adds one empty substitution line to the material.
            substitutions.AddCommand.Execute(null);
            var line = substitutions.Lines.Single();

            // Picking a product copies its Id onto the material's substitution and its ItemCode
            // onto the line.
            line.SelectedItem = new Product { Id = 11, ItemCode = "S-11" };
            Assert.Equal(11, material.Substitutions.Single().ProductId);
            Assert.Equal("S-11", line.ItemCode);

            // Removing the line must also drop the substitution from the material.
            substitutions.RemoveCommand.Execute(line);
            Assert.Empty(material.Substitutions);
        }
    }
}
