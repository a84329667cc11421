/*
 * Returns every product category with its full path name, each ancestor's name prefixed with " >
 * ". All categories are loaded once, and each one's parent links are walked in memory.
 */
using Grassland.Foundation;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using Microsoft.Practices.ServiceLocation;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace Enterprise.AppServer.WebAPI
{
    [RoutePrefix("api/Category")]
    public class CategoryController : ApiController
    {
        public object GetCategory()
        {
            var catSvc = ServiceLocator.Current.GetInstance<IServiceBase<ProductCategory>>();
            var catList = catSvc.GetCollection().ToList();

            return catList.Select(cat =>
            {
                var name = cat.Name;
                var code = cat.Id;
                var catP = cat;
                // Stops the walk on a parent cycle. For example, if 1's parent is 2 and 2's parent
                // is 1, the name becomes "B > A" and then ends.
                var visited = new HashSet<int> { code };

                while (catP.ParentCategory_Id != null && visited.Add(catP.ParentCategory_Id.Value))
                {
                    // First throws if a parent id is missing from the list.
                    name = catList.First(x => x.Id == catP.ParentCategory_Id).Name + " > " + name;
                    catP = catList.First(x => x.Id == catP.ParentCategory_Id);
                }



                return new
                {
                    Code = cat.Id,
                    Name = name,
                    CustomizedOrders = cat.Dynamic.ContainsProperty("CustomizedOrders") ? cat.Dynamic.GetProperty<List<CustomizedOrder>>("CustomizedOrders").ToList() : null
                };
            })
                .ToList();
        }
    }

}
