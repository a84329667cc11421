/*
 * Sets up a list of TaxTable records with grid columns for id, name, tax structure, tax summary
 * and last update time, shown as relative time. TaxTableEditV is the view type passed to the base
 * list.
 */
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;

namespace ObsaLin.Applications
{
    public class TaxTablesVM : ListVM<TaxTable>
    {
        public TaxTablesVM()
            : base(null, typeof(TaxTableEditV), null)
        {
            SetColumn(x => x.Id);
            SetColumn(x => x.Name);
            SetColumn(x => x.TaxStructure);
            SetColumn(x => x.TaxSummary, width: -1);
            SetColumn(x => x.Audit.UpdatedDate, columnTemplate: DataGridColumnHelper.GenerateRelativeTime(columnName: "Updated On", path: "Audit.UpdatedDate", width: 120.0));
        }
    }
}
