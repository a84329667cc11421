/*
 * Lists material return notes and switches between open and archived ones. MRNListV is an empty
 * ListV subclass. In MRNListVM, OnNavigatedTo records whether the route asked for the archive, and
 * processQuery turns that flag into a status predicate. This means navigation has to set the flag
 * before a query reflects it.
 */
using System;
using System.Windows.Controls;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation.DTO;
using Grassland.Infrastructure;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;
using Grassland.MRP.Common;

namespace Grassland.MRP.Applications
{
    public class MRNListV : ListV
    {
        public MRNListV()
        {
        }
    }

    [AutoCommands]
    public class MRNListVM : ListVM<MaterialReturnNote>
    {
        /// <summary>
        /// Registers the detail, edit and action view types with the base list. The Status column
        /// is centred through the centerCellStyle resource at width 100, and Last Update renders
        /// the audit date as relative time at width 180.
        /// </summary>
        public MRNListVM() : base(typeof(MRNV), typeof(MRNEditV), typeof(MRNActionV))
        {
            this.SetColumn<string>(x => x.Document.DocumentId,
                "Document ID",
                columnTemplate: DataGridColumnHelper.GenerateLink("DocumentId", "Document.DocumentId", "ViewCommand"))
                .SetColumn<DateTime>(x => x.Document.Date, "Date", false, width: 180)
                .SetColumn<string>(x => x.WOID, "Work Order")
                .SetColumn<MaterialReturnNoteStatus>(x => x.Status, "Status", false,
                cellStyle: "centerCellStyle",
                width: 100)
                .SetColumn<DateTime>(x => x.Audit.UpdatedDate,
                    "Last Update",
                    false,
                    columnTemplate: DataGridColumnHelper.GenerateRelativeTime("Last Update", "Audit.UpdatedDate", 180));
        }

        /// <summary>
        /// Defaults to false, so a list loaded without navigation shows Open return notes.
        /// </summary>
        bool archive = false;

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // A null context keeps the last value. A non-null archive parameter of any value,
            // including "false", turns the archive filter on.
            if (navigationContext != null)
            {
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

        /// <summary>
        /// Archived lists show Processed or Cancelled return notes, open lists only Open ones;
        /// the base predicate is replaced, not extended.
        /// </summary>
        protected override QueryModel processQuery(QueryModel model)
        {
            var q = base.processQuery(model);
            if (archive)
            {
                // Example: with archive true, the Processed and Cancelled clauses are joined by "
                // OR " into one predicate string.
                q.AdditionalPredicate = DocumentStatusQuery.Generate(MaterialReturnNoteStatus.Processed) + " OR " +
                    DocumentStatusQuery.Generate(MaterialReturnNoteStatus.Cancelled);
            }
            else
            {
                q.AdditionalPredicate = DocumentStatusQuery.Generate(MaterialReturnNoteStatus.Open);
            }
            return q;
        }
    }
}
