using System;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Xunit;

namespace Grassland.Client.Tests
{
    public partial class PrintTests
    {
        /// <summary>
        /// 026's work order and work sheet action views print the item their list opens them on (the id in
        /// the navigation's query): 027's generator of each, with the layout the first run stored for its type.
        /// The sheet is the one its screen would save, with the work order picked there.
        /// </summary>
        [Fact]
        public void WorkOrderAndWorkSheet_PrintFromTheirActionViews()
        {
            var printed = server.Run(c =>
            {
                Func<string, int, string> print = (actionVM, id) => string.Join("\n", Print.FromActionView(c, "Grassland.MRP.Applications." + actionVM + ", Grassland.MRP.Applications", id));
                var bom = c.Resolve<IServiceBase<BillOfMaterial>>().Submit(new BillOfMaterial { ReferenceID = "CHAIR" });
                var order = c.Resolve<IServiceBase<WorkOrder>>().Submit(new WorkOrder
                {
                    BillOfMaterialId = bom.Id, ProductName = "Chair", Quantity = 10, Status = WorkOrderStatus.Confirmed,
                    WorkOrderLines = { new WorkOrderLine { No = 1, ItemCode = "LEG", Name = "Chair leg", Unit = "PCS", Quantity = 40 } }
                });
                // The sheet the work sheet screen would save, its work order picked there.
                dynamic edit = c.Resolve(Type.GetType("Grassland.MRP.Applications.WorkSheetEditVM, Grassland.MRP.Applications", true));
                edit.OnNavigatedTo(new Microsoft.Practices.Prism.Regions.NavigationContext(null, new Uri("WorkSheetEditV", UriKind.Relative)));
                edit.SelectedWorkOrder = order;
                edit.Model.Quantity = 10;
                var sheet = c.Resolve<IServiceBase<WorkSheet>>().Submit((WorkSheet)edit.Model);
                return new[] { print("WorkOrderActionVM", order.Id), print("WorkSheetActionVM", sheet.Id), order.Document.DocumentId, sheet.Document.DocumentId };
            });

            Assert.Contains(printed[2], printed[0]);
            Assert.Contains("LEG | Chair leg | PCS | 40", printed[0]);
            Assert.Contains(printed[3] + " | " + printed[2] + " | 10 | 0 | 10", printed[1]);
        }
    }
}
