/*
 * Lists indirect material issue notes and switches between active and archived sets. Navigation
 * sets an archive flag when an archive parameter is present. processQuery then replaces the base
 * query's extra predicate with a status filter chosen by that flag. The constructor wires the
 * detail, edit and action views and defines the grid columns.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Grassland.Applications;
using Grassland.Foundation.DTO;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Regions;
using Grassland.Infrastructure;
using Grassland.Declarative;
using ObsaLin.Common;

namespace Grassland.MRP.Applications.IMIN
{
    [AutoCommands]
    public class IMINListVM : ListVM<IndirectMaterialIssueNote>
    {
        private bool archive;

        public IMINListVM() :
            base(typeof(IMINV), typeof(IMINEditV), typeof(IMINActionV))
        {
            // The Document ID column renders as a link bound to ViewCommand, and the Last Update
            // column shows Audit.UpdatedDate as relative time.
            this.SetColumn(x => x.Document.DocumentId, "Document ID", true, 0, columnTemplate: DataGridColumnHelper.GenerateLink("DocumentId", "Document.DocumentId", "ViewCommand"))
                .SetColumn(x => x.Document.Date, "Date", false, 200)
                .SetColumn(x => x.Status, "Status", false, 200, cellStyle: "centerCellStyle")
                .SetColumn(x => x.Audit.UpdatedDate, "Last Update", false, columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate"));
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            if (navigationContext != null)
            {
                // Only the presence of the parameter matters, so archive=false still selects the
                // archive list. With a null context the flag keeps its earlier value.
                if (navigationContext.Parameters["archive"] != null)
                {
                    archive = true;
                }
                else
                    archive = false;
            }
        }

        protected override QueryModel processQuery(QueryModel model)
        {
            // Any AdditionalPredicate the base query set is overwritten below, not combined.
            QueryModel result = base.processQuery(model);

            if (this.archive)
            {
                // The archived list shows notes in Canceled or Processed. The active list shows only
                // notes in Open.
                result.AdditionalPredicate = DocumentStatusQuery.Generate(new object[] { IndirectMaterialIssueNoteStatus.Canceled }) + " OR " + DocumentStatusQuery.Generate(new object[] { IndirectMaterialIssueNoteStatus.Processed });
            }
            else
            {
                result.AdditionalPredicate = DocumentStatusQuery.Generate(new object[] { IndirectMaterialIssueNoteStatus.Open });
            }

            return result;
        }
    }
}
