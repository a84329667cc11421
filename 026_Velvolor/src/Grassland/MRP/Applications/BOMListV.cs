/*
 * List screen for bills of materials. BOMListV is an empty view. BOMListVM tells its base which
 * types to use for viewing, editing and actions, and it defines the grid columns. Navigation sets
 * an archive flag, and each query then loads the product and filters by status according to that
 * flag.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Applications;
using System.Windows.Controls;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Grassland.Foundation.DTO;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Applications;
using Grassland.MRP.Common;

namespace Grassland.MRP.Applications
{
    public class BOMListV : ListV
    {
        public BOMListV()
        {

        }
    }

    [AutoCommands]
    public class BOMListVM : ListVM<BillOfMaterial>
    {
        private bool archive;

        public BOMListVM()
            : base(typeof(BOMV),typeof(BOMEditV),typeof(BOMActionV))
        {
            // The Document ID column is a link bound to ViewCommand, and Last Update is shown as a
            // relative time.
            this.SetColumn(x => x.Document.DocumentId, "Document ID", true, columnTemplate: DataGridColumnHelper.GenerateLink("DocumentId", "Document.DocumentId", "ViewCommand", 150))
                .SetColumn(x=>x.Document.Date,"Date",width:100)
                .SetColumn(x=>x.ReferenceID,"Reference Number")
                .SetColumn(x=>x.Product.ItemCode, "Item Code", width: 100).SetColumn(x => x.Product.Name, "Product Name", width: -1)
                .SetColumn(x => x.Status, "Status", width: 100, cellStyle: "centerCellStyle")
            .SetColumn(x => x.Audit.UpdatedDate, "Last Update", width: 120, columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120));

            
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // A null context leaves the archive flag as it was.
            if (navigationContext != null)
            {
                // Only the presence of the parameter matters; its value is never read.
                if (navigationContext.Parameters["archive"] != null)
                {
                    archive = true;
                }
                else
                {
                    archive = false;
                }
            }
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            // The base processing runs first, and the result's Includes and AdditionalPredicate
            // are then overwritten.
            model=base.processQuery(model);

            model.Includes=new string[]{"Product"};

            if (archive)
            {
                // The archive shows bills that are Discontinued or Canceled. The default list shows
                // only Open bills.
                model.AdditionalPredicate = DocumentStatusQuery.Generate(BillOfMaterialStatus.Discontinued) + " OR " +
                                       DocumentStatusQuery.Generate(BillOfMaterialStatus.Cancelled);
            }
            else
            {
                model.AdditionalPredicate = DocumentStatusQuery.Generate(BillOfMaterialStatus.Open);
            }

            return model;
        }
    }
}
