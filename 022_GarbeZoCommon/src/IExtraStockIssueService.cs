/*
 * WCF contract: one operation takes a stock issue id and returns the issue.
 */
using Grassland.Enterprise.Domain;
using System.ServiceModel;

namespace GarbeZo.Common
{
    [ServiceContract]
    public interface IExtraStockIssueService
    {
        [OperationContract]
        StockIssue StockIssueProcessed(int stockIssueId);
    }
}
