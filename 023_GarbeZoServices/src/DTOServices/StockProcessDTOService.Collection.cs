using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation.DTO;
using System;
using System.Collections.Generic;

namespace GarbeZo.Services.DTOServices
{
    /// <summary>
    /// The rest of IServiceBase: a StockProcessDTO is an order carried out by Submit and is not stored,
    /// so there is nothing to read back or delete.
    /// </summary>
    public partial class StockProcessDTOService
    {
        public StockProcessDTO GetItem(string id, params string[] includes)
        {
            throw new NotSupportedException("A StockProcessDTO is not stored.");
        }

        public StockProcessDTO GetItemById(int? id, params string[] includes)
        {
            throw new NotSupportedException("A StockProcessDTO is not stored.");
        }

        public IEnumerable<StockProcessDTO> GetCollection(string query = null, params string[] includes)
        {
            throw new NotSupportedException("A StockProcessDTO is not stored.");
        }

        public IResultSet<StockProcessDTO> Query(QueryModel query)
        {
            throw new NotSupportedException("A StockProcessDTO is not stored.");
        }

        public void Delete(StockProcessDTO item)
        {
            throw new NotSupportedException("A StockProcessDTO is not stored.");
        }
    }
}
