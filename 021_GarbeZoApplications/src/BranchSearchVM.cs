/*
 * Searches company branches by name: a non-empty search string goes to Service as a name query
 * with a page size of five, and the returned list becomes QueryCollection.
 */
using Grassland.Applications;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation.DTO;
using System;

namespace GarbeZo.Applications
{
    public class BranchSearchVM : GrasslandEntitySearchVM<CompanyBranch>
    {
        public BranchSearchVM()
            : base(typeof(BranchesV), null, typeof(BranchEditV))
        { }

        override protected void query(string item)
        {
            // Null or empty input skips the query, so QueryCollection keeps its previous results
            // rather than being cleared.
            if (!string.IsNullOrEmpty(item))
            {
                var results = Service.Query(new QueryModel
                {
                    PageSize = 5,
                    Type = "Name",
                    SearchText = item,
                });
                this.QueryCollection = results.List;
            }
        }
    }
}
