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
                var sheet = c.Resolve<IServiceBase<WorkSheet>>().Submit(new WorkSheet { WorkOrderId = order.Id, WOID = order.DocumentId, Quantity = 10 });
                return new[] { print("WorkOrderActionVM", order.Id), print("WorkSheetActionVM", sheet.Id) };
            });

            Assert.Contains("WO 00001", printed[0]);
            Assert.Contains("LEG | Chair leg | PCS | 40", printed[0]);
            Assert.Contains("WS 00001", printed[1]);
            Assert.Contains("WO 00001 | 10 | 0 | 0", printed[1]);
        }
    }
}
