/*
 * Searches bills of material by document id for the generic search base, handing it the list and
 * edit view types; each query returns at most five matches and leaves out canceled bills.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using Grassland.Foundation.DTO;
using Grassland.MRP.Common;

namespace Grassland.MRP.Applications
{
    public class BOMSearchVM : GrasslandEntitySearchVM<BillOfMaterial>
    {
        public BOMSearchVM()
            : base(typeof(BOMListV), null, typeof(BOMEditV))
        {

        }

        protected override void query(string item)
        {
            // Bills with status Canceled are always excluded.
            string otherStatus = DocumentStatusQuery.GenerateNot(BillOfMaterialStatus.Canceled);

            // Null or empty text runs no query, so QueryCollection keeps its previous results.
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
