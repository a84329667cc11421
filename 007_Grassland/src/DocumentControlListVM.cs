namespace Grassland
{
    using Grassland.Domain;
    using System;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using Applications;

    public class DocumentControlListVM : ListVM<DocumentControl>
    {
        public DocumentControlListVM()
            : base(typeof(DocumentSettingEditView), typeof(DocumentSettingEditView), null)
        {
            // Name, Document Type, Format and Revision pass true for searchable; Serial and the
            // audit columns keep the default. Updated On also gets a relative-time column from
            // Audit.UpdatedDate.
            this.SetColumn(x => x.Name, searchable: true)
                .SetColumn(x => x.DocumentTypeName, "Document Type", true, 210)
                .SetColumn(x => x.DocumentIdFormat, "Format", true, 100)
                .SetColumn(x => x.RevisionFormat, "Revision", true, 100)
                .SetColumn(x => x.Serial, width: 80)
                .SetColumn(x => x.Audit.UpdatedBy)
                .SetColumn(x => x.Audit.UpdatedDate, columnName: "Updated On",
                    columnTemplate: Infrastructure.DataGridColumnHelper.GenerateRelativeTime("Updated On", "Audit.UpdatedDate"));
        }
    }
}
