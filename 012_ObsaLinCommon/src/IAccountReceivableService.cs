/*
 * WCF contract that returns receivable due report items.
 */
using System.Collections.Generic;

namespace ObsaLin.Common
{
    using Common;
    using Grassland.Domain;
    using Grassland.Foundation;
    using Grassland.Enterprise.Domain.DTO;
    using System.ServiceModel;
 
    [ServiceContract]
    public interface IAccountReceivableService
    {
        /// <summary>
        /// Takes no arguments and returns the whole report as a list.
        /// </summary>
        [OperationContract]
        List<AccountDueReportItem> RetrieveReceivableDueReport();
    }
}
