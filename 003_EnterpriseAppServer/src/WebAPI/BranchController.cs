/*
 * Exposes every company branch over a web API, returning the injected service's whole collection
 * with no filter or projection.
 */
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;
using System.Net.Http;
using System.Web.Http;

namespace Enterprise.AppServer.WebAPI
{
    [RoutePrefix("api/Branch")]
    public class BranchController : ApiController
    {
        [Dependency]
        public IServiceBase<CompanyBranch> BranchService { get; set; }

        public object GetBranch()
        {
            return BranchService.GetCollection();
        }

    }
}
