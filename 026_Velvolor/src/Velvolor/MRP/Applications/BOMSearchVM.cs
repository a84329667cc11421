using Velvolor.Applications;
using ObsaLin.Common;
using Velvolor.Declarative;
using Velvolor.Enterprise.Domain;
using Velvolor.Foundation.DTO;
using Velvolor.MRP.Common;

namespace Velvolor.MRP.Applications
{
    public class BOMSearchVM : VelvolorEntitySearchVM<BillOfMaterial>
    {
        public BOMSearchVM()
            : base(typeof(BOMListV), null, typeof(BOMEditV))
        {

        }

        protected override void query(string item)
        {
            // Bills with status Invalid are always excluded.
            string otherStatus = DocumentStatusQuery.GenerateNot(BillOfMaterialStatus.Invalid);

            // Empty search text leaves the previous results in place. Otherwise at most 5 matches
            // on the document id are shown.
            if (!string.IsNullOrEmpty(item))
            {
                IResultSet<BillOfMaterial> result = Service.Query(new QueryModel()
                {
                    PageSize = 5,
                    Type = "Document.DocumentId",
                    SearchText = item,
                    AdditionalPredicate = otherStatus
                });

                QueryCollection = result.List;
            }
        }
    }
}
