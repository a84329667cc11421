/*
 * Serves the distinct product brand names as DTOs, one per brand value. Query and GetCollection
 * return the same list and ignore their arguments, and every other member throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;

namespace ObsaLin.Services
{
    public class BrandNameDTOService : IServiceBase<ProductBrandDTO>, ICollectionService<ProductBrandDTO>, IDeleteService<ProductBrandDTO>
    {
        public ProductBrandDTO GetItem(string id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public ProductBrandDTO GetItemById(int? id, string[] includes = null)
        {
            throw new NotSupportedException();
        }

        public IResultSet<ProductBrandDTO> Query(QueryModel query)
        {
            using (EnterpriseContext context = new EnterpriseContext())
            {
                var result = new ResultSet<ProductBrandDTO>();
                // Distinct runs in the database before ToList, so two products with brand "A"
                // yield one entry. The list is fully loaded before the context is disposed.
                result.List = context.Products.Select(x=>x.Brand).Distinct().Select(x=>new ProductBrandDTO(){BrandName = x}).ToList();
                return result;
            }
        }

        public ProductBrandDTO Submit(ProductBrandDTO model)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<ProductBrandDTO> GetCollection(string query = null, string[] includes = null)
        {
            using (EnterpriseContext context = new EnterpriseContext())
            {
                // ToList must stay inside the using block; returning the unmaterialized query
                // would make it run after the context is disposed.
                return context.Products.Select(x => x.Brand).Distinct().Select(x=>new ProductBrandDTO(){BrandName = x}).ToList();
            }
        }

        public void Delete(ProductBrandDTO item)
        {
            throw new NotSupportedException();
        }
    }
}
