using Velvolor.Applications;
using Velvolor.Domain;
using Velvolor.Enterprise.Domain;
using Velvolor.Infrastructure;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Lists tax tables and opens TaxTableEditV to edit one.
    /// </summary>
    public class TaxTablesVM : ListVM<TaxTable>
    {
        public TaxTablesVM()
            : base(null, typeof(TaxTableEditV), null)
        {
            SetColumn(x => x.Id);
            SetColumn(x => x.Name);
            SetColumn(x => x.TaxStructure);
            // The summary column takes the width -1, unlike the other columns.
            SetColumn(x => x.TaxSummary, width: -1);
            // Update time is shown read-only as relative time in a fixed 120-wide column.
            SetColumn(x => x.Audit.UpdatedDate, @readonly: true,
                componentBody: DataGridColumnHelper.GenerateRelativeTime(header: "Updated On", bindingPath: "Audit.UpdatedDate", width: 120.0));
        }
    }
}
