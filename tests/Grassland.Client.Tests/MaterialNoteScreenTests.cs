/*
 * Runs MRP note screens inside the server install's domain: each test sends one job through
 * Install.Run, wrapped in Screens.PerStore so stock is kept per store only while the job runs. The
 * job makes stocked products, opens a new note's edit view model with Screens.Open, fills it as
 * its screen would, saves it with Screens.Save, and hands the returned id to Screens.Process on
 * the note's action view. It then reads each product's stock back with Screens.OnHand. The steps
 * must run in that order, since Process needs the id that Save returns.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using GarbeZo.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Grassland.Client.Tests
{
    /// <summary>
    /// 026's MRP notes made on their screens' view models, picked as the screens pick, saved with their
    /// SaveCommand and processed from their action views, on the server install keeping stock per store.
    /// </summary>
    [Collection("Hosts")]
    public class MaterialNoteScreenTests
    {
        private readonly Install server;

        public MaterialNoteScreenTests(Installs installs)
        {
            server = installs.Server;
        }

        [Fact]
        public void AnIndirectIssue_MadeOnItsScreen_TakesItsPickedMaterialsFromStock()
        {
            var onHand = server.Run(c => Screens.PerStore(c, () =>
            {
                // Each product starts with the quantity its purchase puts on hand: paint 10, bolts
                // 40.
                var products = new[] { Screens.Stocked(c, "IMIN-PAINT", "Paint", 10), Screens.Stocked(c, "IMIN-BOLT", "Bolt M6", 40) };
                var edit = Screens.Open(c, "IMINEditVM");
                // Lines[i] is the line the (i+1)-th AddCommand just added only while the new note
                // starts with no lines.
                for (var i = 0; i < 2; i++)
                {
                    ((ICommand)edit.IMINLines.AddCommand).Execute(null);
                    edit.IMINLines.Lines[i].SelectedRawMaterial = products[i];
                    // Paint takes 2 and bolts 5, so the stock left is 10 − 2 = 8 and 40 − 5 = 35,
                    // which the test asserts.
                    edit.IMINLines.Lines[i].Model.Quantity = i == 0 ? 2.0 : 5.0;
                }
                // Save returns the stored note's id, and the action view is opened on that id to
                // process it.
                Screens.Process(c, "IMINActionVM", Screens.Save(edit));
                return products.Select(x => Screens.OnHand(c, x.Id)).ToArray();
            }));

            Assert.Equal(new[] { 8.0, 35.0 }, onHand);
        }

        [Fact]
        public void AReturnNote_MadeOnItsScreen_PutsBackTheMaterialsOfItsWorkOrderLines()
        {
            var onHand = server.Run(c => Screens.PerStore(c, () =>
            {
                var products = new[] { Screens.Stocked(c, "MRN-SHEET", "Steel sheet", 60), Screens.Stocked(c, "MRN-BOLT", "Bolt M6", 40) };
                var bill = new BillOfMaterial { ReferenceID = "MRN-BOM" };
                foreach (var product in products)
                {
                    var material = c.Resolve<IServiceBase<Material>>().Submit(new Material { ItemCode = product.ItemCode, Name = product.Name, Unit = "PCS", ProductId = product.Id });
                    // The bill's lines ask for 3 sheets and 2 bolts per unit built.
                    bill.BillOfMaterialLines.Add(new BillOfMaterialLine { ItemCode = material.ItemCode, MaterialId = material.Id, Quantity = product == products[0] ? 3 : 2 });
                }
                bill = c.Resolve<IServiceBase<BillOfMaterial>>().Submit(bill);
                var order = new WorkOrder { BillOfMaterialId = bill.Id, Quantity = 4, Status = WorkOrderStatus.Confirmed };
                // Each work order line is its bill line's quantity times the order's 4: sheets 3 ×
                // 4 = 12, bolts 2 × 4 = 8.
                foreach (var line in bill.BillOfMaterialLines)
                    order.WorkOrderLines.Add(new WorkOrderLine { ItemCode = line.ItemCode, Quantity = line.Quantity * 4, BillOfMaterialLineId = line.Id });
                order = c.Resolve<IServiceBase<WorkOrder>>().Submit(order);
                // The work order's materials issued on the MIN screen: sheet 60 -> 48, bolt 40 -> 32.
                var issue = Screens.Open(c, "MINEditVM");
                // Picking the work order fills the issue note's lines from the order.
                issue.SelectedWorkOrder = order;
                Screens.Process(c, "MINActionVM", Screens.Save(issue));
                var ret = Screens.Open(c, "MRNEditVM");
                ret.SelectedWorkOrder = order;
                foreach (var line in ret.MRNLines.Lines)
                    line.Model.Quantity = line.Model.ItemCode == "MRN-SHEET" ? 2.0 : 1.0;
                Screens.Process(c, "MRNActionVM", Screens.Save(ret));
                return products.Select(x => Screens.OnHand(c, x.Id)).ToArray();
            }));

            Assert.Equal(new[] { 50.0, 33.0 }, onHand);
        }
    }

    /// <summary>What the screen tests' jobs call in the install's domain.</summary>
    public static class Screens
    {
        /// <summary>The job with the settings keeping stock per store (the stock services read it when made), then as they were.</summary>
        public static T PerStore<T>(IUnityContainer c, Func<T> job)
        {
            // The previous value is kept, and the finally block sets it back even when the job
            // throws, so the install's other tests see the setting unchanged.
            var settings = c.Resolve<IConfigurationManager>().Set<ERPConfiguration>();
            var was = settings.Get(x => x.Inventory.QuantityStoring);
            settings.Configure(x => x.Inventory.QuantityStoring, StockQuantityStoring.Stock);
            try { return job(); }
            finally { settings.Configure(x => x.Inventory.QuantityStoring, was); }
        }

        /// <summary>A material product, bought into stock.</summary>
        public static Product Stocked(IUnityContainer c, string code, string name, double quantity)
        {
            var product = c.Resolve<IServiceBase<Product>>().Submit(new Product { ItemCode = code, Name = name, TypicalUnit = "PCS", Type = ProductType.Material });
            // The purchase puts the starting quantity on hand, with an empty document link.
            c.Resolve<IServiceBase<ProductProcessDTO>>().Submit(new ProductProcessDTO { Type = ProductProcessType.Purchase, Product = product, StockUnit = new StockUnit { Quantity = quantity, Unit = "PCS" }, DocLink = new Grassland.Domain.EntityLink() });
            return product;
        }

        /// <summary>
        /// Sums the Quantity of every Stock row of the product, across all stores, and gives 0 when
        /// it has none.
        /// </summary>
        public static double OnHand(IUnityContainer c, int productId) =>
            c.Resolve<IServiceBase<Stock>>().GetCollection("it.ProductId = " + productId).Sum(x => x.Quantity);

        /// <summary>A new document's 026 edit view model, opened as its screen opens it.</summary>
        public static dynamic Open(IUnityContainer c, string editVM)
        {
            // GetType with true throws when the name does not resolve. The navigation uri is the
            // name with "VM" replaced by "V", e.g. "IMINEditVM" gives "IMINEditV".
            var edit = c.Resolve(Type.GetType("Grassland.MRP.Applications." + editVM + ", Grassland.MRP.Applications", true));
            ((INavigationAware)edit).OnNavigatedTo(new NavigationContext(null, new Uri(editVM.Replace("VM", "V"), UriKind.Relative)));
            return edit;
        }

        /// <summary>Its SaveCommand, whose save runs in a task ending on the screen's context; the stored document's id.</summary>
        public static int Save(dynamic edit)
        {
            var window = SynchronizationContext.Current;
            // A plain SynchronizationContext takes the screen's place, so the save task's ending
            // runs on the thread pool instead of waiting for a dispatcher that is not there.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            ((ICommand)edit.SaveCommand).Execute(null);
            // Polls IsBusy for at most 200 × 50 ms = 10 s; after that the id is read whether or
            // not the save has finished.
            for (var i = 0; i < 200 && (bool)edit.IsBusy; i++) Thread.Sleep(50);
            // The caller's context is put back before the id is read.
            SynchronizationContext.SetSynchronizationContext(window);
            return edit.Model.Id;
        }

        /// <summary>The note's Process on its action view, opened on it as its list opens it.</summary>
        public static void Process(IUnityContainer c, string actionVM, int id)
        {
            // The action view is navigated with the "id" query its list passes, and ProcessCommand
            // is read by reflection from the resolved object.
            var action = c.Resolve(Type.GetType("Grassland.MRP.Applications." + actionVM + ", Grassland.MRP.Applications", true));
            ((INavigationAware)action).OnNavigatedTo(new NavigationContext(null, new Uri("ActionV?id=" + id, UriKind.Relative)));
            ((ICommand)action.GetType().GetProperty("ProcessCommand").GetValue(action)).Execute(null);
        }
    }
}
