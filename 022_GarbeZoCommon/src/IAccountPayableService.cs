/*
 * WCF service contract for accounts-payable queries: vendor statement items, payable aging and
 * payable due reports, each exposed as a remote operation that returns data transfer objects.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Grassland.Enterprise.Domain.DTO;

namespace GarbeZo.Common
{
    [ServiceContract]
    public interface IAccountPayableService
    {
        [OperationContract]
        List<VendorStatementOfAccountItem> GetAllAccountItems();

        [OperationContract]
        List<VendorStatementOfAccountItem> GetPayableAccountItems(int vendorId);

        [OperationContract]
        IEnumerable<PayableAgingReportItem> GetPayableAging();

        /// <summary>
        /// vendorId is nullable, so callers may send no vendor at all.
        /// </summary>
        [OperationContract]
        AgingAccountItem GetAgingAccount(int? vendorId);

        [OperationContract]
        List<PayableDueReportItem> RetrievePayableDueReport();
    }
}
