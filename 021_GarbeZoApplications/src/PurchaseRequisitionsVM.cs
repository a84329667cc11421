/*
 * Lists purchase requisitions. The constructor names the detail and action view types, turns off
 * manage and defines the grid columns, with the last column showing the last update as relative
 * time. Navigation sets an archive flag from the "archive" parameter, and processQuery copies that
 * flag onto every query after the base processing.
 */
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Unity;
using System.Windows.Controls;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Applications;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;

namespace GarbeZo.Applications
{
    public class PurchaseRequisitionsVM : ListVM<PurchaseRequisition>
    {
        private bool archive;

        public PurchaseRequisitionsVM()
            : base(typeof(PurchaseRequisitionV), null, typeof(PurchaseRequisitionActionV))
        {
            EnableManage = false;
            this.SetColumn(x => x.Document.DocumentId)
                .SetColumn(x => x.Document.Date)
                .SetColumn(x => x.Reference, null, true, -1)
                .SetColumn(x => x.Status)
                .SetColumn(x => x.Audit.UpdatedDate, null, false, 0, null, null, null, DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 120));
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // A null context leaves the flag as it was.
            if (navigationContext != null)
            {
                // Any non-null value turns archive on, whatever its content. If the parameter is
                // absent, archive is turned off.
                if (navigationContext.Parameters["archive"] != null)
                {
                    this.archive = true;
                }
                else
                {
                    this.archive = false;
                }
            }
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            // Base processing runs first, so its result cannot overwrite Archive.
            model = base.processQuery(model);
            model.Archive = archive;
            return model;
        }
    }
}
