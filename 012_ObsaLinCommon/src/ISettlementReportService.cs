/*
 * WCF contract for settlement reports and per payment method detail over date ranges.
 */
using Grassland.Enterprise.Domain.DTO;
using System;
using System.Collections.Generic;
using System.ServiceModel;
namespace ObsaLin.Common
{
    [ServiceContract]
    public interface ISettlementReportService
    {
        /// <summary>
        /// The default values apply only to C# callers compiled against this interface, not to
        /// clients calling the service over WCF.
        /// </summary>
        [OperationContract]
        IEnumerable<SettlementReportItem> GetSettlementReport(DateTime start, DateTime end, int? branchId = null, string[] includes = null);

        /// <summary>
        /// paymentMethodId defaults to 0 for C# callers.
        /// </summary>
        [OperationContract]
        IEnumerable<SettlementReportItem> GetPaymentMethodDetailReport(DateTime start, DateTime end, Int32 paymentMethodId = 0);

        
    }

}
