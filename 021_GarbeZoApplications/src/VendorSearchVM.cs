/*
 * Searches vendors by name: a non-empty search string goes to Service as a name query with a page
 * size of five, and the returned list replaces QueryCollection.
 */
using Grassland.Applications;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation.DTO;
using System;

namespace GarbeZo.Applications
{
    public class VendorSearchVM : GrasslandEntitySearchVM<Vendor>
    {
        public VendorSearchVM()
            : base(typeof(VendorsV), null, typeof(VendorEditV))
        { }

        override protected void query(string item)
        {
            // With null or empty input no query runs, and the earlier QueryCollection stays as it
            // was.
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
