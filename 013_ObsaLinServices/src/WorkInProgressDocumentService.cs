/*
 * Finds work-in-progress stock records whose linked item identifier contains a search text, and
 * groups them into selection items keyed by that identifier. Only GetCollection reads data. It
 * opens its own EnterpriseContext for each call and returns a materialized list, so the results
 * stay usable after the context is disposed.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ObsaLin.Services
{
    public class WorkInProgressDocumentService : IServiceBase<WorkInProgressDocumentSelectionItem>,
        ICollectionService<WorkInProgressDocumentSelectionItem>, IDeleteService<WorkInProgressDocumentSelectionItem>
    {
        /// <summary>
        /// The query text is matched as a substring of the identifier, not as an exact identifier.
        /// </summary>
        public IEnumerable<WorkInProgressDocumentSelectionItem> GetCollection(string query = null, string[] includes = null)
        {
            var result = new List<WorkInProgressDocumentSelectionItem>();
            using (var db = new EnterpriseContext())
            {
                // Deleted and non-work-in-progress stocks are dropped before grouping, so each
                // group holds matching stocks that share one identifier. Take(5) caps the result
                // at five documents, so eight matching identifiers yield five items.
                result = db.Stocks
                    .Where(x =>
                        !x.Audit.Deleted &&
                        x.Status == StockStatus.WorkInProgress &&
                        x.Link.ItemIdentifier.Contains(query)
                        )
                    .GroupBy(x => x.Link.ItemIdentifier)
                    .Take(5)
                    .Select(x => new WorkInProgressDocumentSelectionItem
                    {
                        DocumentId = x.Key,
                        Stocks = x.Where(y => !y.Audit.Deleted).ToList()
                    })
                    .ToList();
            }
            return result;
        }

        public void Delete(WorkInProgressDocumentSelectionItem item)
        {
        }

        public WorkInProgressDocumentSelectionItem GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public WorkInProgressDocumentSelectionItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public WorkInProgressDocumentSelectionItem Submit(WorkInProgressDocumentSelectionItem model)
        {
            throw new NotImplementedException();
        }

        public Grassland.Foundation.DTO.IResultSet<WorkInProgressDocumentSelectionItem> Query(Grassland.Foundation.DTO.QueryModel query)
        {
            throw new NotImplementedException();
        }
    }
}
