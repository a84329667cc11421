using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation.DTO;
using System;
using System.Collections.Generic;

namespace GarbeZo.Services.DTOServices
{
    /// <summary>
    /// The rest of IServiceBase: a ProductProcessDTO is an order carried out by Submit and is not stored,
    /// so there is nothing to read back or delete.
    /// </summary>
    public partial class ProductProcessDTOService
    {
        public ProductProcessDTO GetItem(string id, params string[] includes)
        {
            throw new NotSupportedException("A ProductProcessDTO is not stored.");
        }

        public ProductProcessDTO GetItemById(int? id, params string[] includes)
        {
            throw new NotSupportedException("A ProductProcessDTO is not stored.");
        }

        public IEnumerable<ProductProcessDTO> GetCollection(string query = null, params string[] includes)
        {
            throw new NotSupportedException("A ProductProcessDTO is not stored.");
        }

        public IResultSet<ProductProcessDTO> Query(QueryModel query)
        {
            throw new NotSupportedException("A ProductProcessDTO is not stored.");
        }

        public void Delete(ProductProcessDTO item)
        {
            throw new NotSupportedException("A ProductProcessDTO is not stored.");
        }
    }
}
