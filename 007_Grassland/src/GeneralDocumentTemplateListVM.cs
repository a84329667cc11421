/*
 * List view model for DocumentTemplate items showing filename, document type and updated date
 * columns; it passes the DocumentTemplateEditV type to its base.
 */
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Infrastructure;
using Grassland.Foundation.MailServices;

namespace Grassland
{
    public class GeneralDocumentTemplateListVM : ListVM<DocumentTemplate>
    {
        public GeneralDocumentTemplateListVM()
            : base(null, typeof(DocumentTemplateEditV), null)
        {
            SetColumn(x => x.Filename);
            SetColumn(x => x.DocumentType, null,true,250);
            SetColumn(x => x.UpdatedDate, "Updated Date");            
        }
    }
}
