/*
 * WCF contract with two profit estimation reports over date ranges.
 */
namespace ObsaLin.Common
{
    using Grassland.Enterprise.Domain;
    using Grassland.Enterprise.Domain.DTO;
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    
    [ServiceContract]
    public interface IProfitEstimationService
    {
        /// <summary>
        /// The two dates are passed in the order given.
        /// </summary>
        [OperationContract]
        IEnumerable<ProfitEstimationItem> GetProfitEstimationReport(DateTime dateTime1, DateTime dateTime2);

        /// <summary>
        /// Takes start and end dates, like the first operation.
        /// </summary>
        [OperationContract]
        IEnumerable<ProfitEstimationItem> GetProfitEstimationBasedOnTransactionCost(DateTime start,DateTime end);


    }
}
