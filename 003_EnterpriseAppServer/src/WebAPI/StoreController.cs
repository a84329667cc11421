/*
 * Lists stores over a web API as Id and Name pairs, projected from the injected collection
 * service.
 */
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace Enterprise.AppServer.WebAPI
{
    [RoutePrefix("api/store")]
    public class StoreController : ApiController
    {
        [Dependency]
        public ICollectionService<Store> StoreService { get; set; }

        public object GetStore()
        {
            return StoreService.GetCollection().Select(x => new { Id = x.Id, Name = x.Name});
        }

    }
}
