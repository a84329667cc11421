using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Xunit;

namespace Grassland.Client.Tests
{
    /// <summary>
    /// 026's bill of materials and work order screens on the server install (its data local): what is
    /// picked on each edit view model, built as the screen builds it and saved with its SaveCommand, is stored.
    /// </summary>
    [Collection("Hosts")]
    public class WorkOrderScreenTests
    {
        private readonly Install server;

        public WorkOrderScreenTests(Installs installs)
        {
            server = installs.Server;
        }

        /// <summary>
        /// A bill made on its screen (each line's material picked from the line's material search), then a
        /// work order on it (the bill picked from its search): the order is stored on that bill, its lines
        /// with the item codes and, through their bill lines, the ids of the materials picked.
        /// </summary>
        [Fact]
        public void AWorkOrderOnABillMadeOnItsScreen_IsStoredWithTheBillAndItsLinesMaterials()
        {
            var ids = server.Run(c =>
            {
                var products = c.Resolve<IServiceBase<Product>>();
                Func<string, string, Material> material = (code, name) => c.Resolve<IServiceBase<Material>>().Submit(new Material
                {
                    ItemCode = code, Name = name, Unit = "PCS",
                    ProductId = products.Submit(new Product { ItemCode = code, Name = name, Type = ProductType.Physical }).Id
                });
                var sheet = material("SHEET-44", "Steel sheet");
                var bolt = material("BOLT-44", "Bolt M6");

                var bill = Screens.Open(c, "BOMEditVM");
                bill.Model.ReferenceID = "SW-BOM";
                bill.Model.ProductId = products.Submit(new Product { ItemCode = "FAN-44", Name = "Wall fan", Type = ProductType.Physical }).Id;
                foreach (var pick in new[] { Tuple.Create("SHEET-44", 3.0), Tuple.Create("BOLT-44", 2.0) })
                {
                    ((ICommand)bill.BOMLines.AddCommand).Execute(null);
                    ((ICommand)bill.BOMLines.MaterialSearch.QueryCommand).Execute(pick.Item1);
                    var line = bill.BOMLines.Lines[bill.BOMLines.Lines.Count - 1];
                    line.SelectedMaterial = ((IEnumerable<Material>)bill.BOMLines.MaterialSearch.QueryCollection).Single();
                    line.Model.Quantity = pick.Item2;
                }
                Screens.Save(bill);

                var order = Screens.Open(c, "WorkOrderEditVM");
                int billId = bill.Model.Id;
                ((ICommand)order.BOMSearch.QueryCommand).Execute((string)bill.Model.Document.DocumentId);
                order.SelectedBillOfMaterial = ((IEnumerable<BillOfMaterial>)order.BOMSearch.QueryCollection).Single(x => x.Id == billId);
                order.Quantity = 4;
                Screens.Save(order);
                return new int[] { order.Model.Id, billId, sheet.Id, bolt.Id };
            });

            Assert.Equal(ids[1], Installs.Query("SELECT \"BillOfMaterialId\" FROM dbo.\"WorkOrders\" WHERE \"Id\" = @id", ids[0]));
            Assert.Equal($"SHEET-44 {ids[2]} 12, BOLT-44 {ids[3]} 8", Installs.Query("SELECT string_agg(w.\"ItemCode\" || ' ' || b.\"MaterialId\" || ' ' || w.\"Quantity\", ', ' ORDER BY b.\"No\") " +
                "FROM dbo.\"WorkOrderLines\" w JOIN dbo.\"BillOfMaterialLines\" b ON b.\"Id\" = w.\"BillOfMaterialLineId\" WHERE w.\"WorkOrderId\" = @id", ids[0]));
        }
    }
}
