using Grassland.Enterprise.Domain.DTO;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Grassland.Domain;
using Grassland.Foundation;
using System.Linq.Expressions;
using Grassland.Enterprise.Common;
using GarbeZo.Common;

namespace GarbeZo.Applications
{
    [AutoCommands]
    public class StockListVM : ListVM<StockDetailViewItem>
    {
        public StockListVM(
            IConfigurationManager configurationManager)
            : base(null, typeof(StockAdjustmentEditV), typeof(StockActionV))
        {
            // The fixed columns are declared first and the optional ones follow, with the Document
            // and Last Update columns added last. A width of -1 is used for the text columns.
            SetColumn(x => x.ItemCode, null, true, -1)
                .SetColumn(x => x.ProductName, "Product Name", true, -1)
                .SetColumn(x => x.Quantity, "Quantity", false, 50, format: "f0")
                .SetColumn(x => x.UnitCost, "Unit Cost", false, 100, format: "c")
                .SetColumn(x => x.On, "Date", true, 100, cellStyle: "rightCellStyle")
                .SetColumn(x => x.StoreName, "Store", true, -1, cellStyle: "centerCellStyle");

            // The serial column appears only when enterprise serial tracking is on, and the status
            // column only when the ERP inventory uses multiple locations.
            if (configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.SerialTracking))
                SetColumn(x => x.Serial, null, true, 100);

            if (configurationManager.Set<ERPConfiguration>().Get(x => x.Inventory.MultipleLocation))
                SetColumn(x => x.Status, "Status", true, 100, cellStyle: "centerCellStyle");
                
            // The Document cell is a link bound to Link.ItemIdentifier that invokes
            // ViewDocumentCommand, matching the viewDocument handler below.
            SetColumn(x => x.Link.ItemIdentifier, "Document", true, 150,
                columnTemplate: DataGridColumnHelper.GenerateLink("Document", "Link.ItemIdentifier", "ViewDocumentCommand"))
                .SetColumn(x => x.LastUpdateDate, "Last Update", false, 0, cellStyle: "centerCellStyle",
                columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "LastUpdateDate", 120));
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            // The base query is kept, but its Includes are replaced rather than appended to, so
            // Serials is the only include sent.
            var query = base.processQuery(model);
            query.Includes = new[] { "Serials", };
            return query;
        }

        [Dependency]
        public GrasslandEntityNavigationService EntityNavigationService { get; set; }

        /// <summary>
        /// 点击Document 查看 对应的单据信息
        /// </summary>
        /// <param name="item"></param>
        [AutoCommand]
        private void viewDocument(StockDetailViewItem item)
        {
            // Opens whatever the row's Link points to; viewEntityLink does the same for a link
            // passed directly.
            EntityNavigationService.Navigate(item.Link);
        }

        [AutoCommand]
        private void viewEntityLink(EntityLink link)
        {
            EntityNavigationService.Navigate(link);
        }

    }
}
