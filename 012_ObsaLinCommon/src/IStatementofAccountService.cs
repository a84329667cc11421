/*
 * WCF contract for customer statements, receivable aging and credit limit reports.
 */
using Grassland.Enterprise.Domain.DTO;
using System;
using System.Collections.Generic;
using System.ServiceModel;
namespace ObsaLin.Common
{
    [ServiceContract]
    public interface IStatementofAccountService
    {
        /// <summary>
        /// Takes a required customer id.
        /// </summary>
        [OperationContract]
        List<CustomerStatementofAccountItem> GetReceivableAccountItems(Int32 customerId);

        /// <summary>
        /// customerId is nullable here, unlike in GetReceivableAccountItems.
        /// </summary>
        [OperationContract]
        AgingAccountItem GetReceivableAgingAccount(Int32? customerId);

        /// <summary>
        /// Returns statement items for all customers in the date range rather than for one
        /// customer.
        /// </summary>
        [OperationContract]
        List<CustomerStatementofAccountItem> GetAllReceivableAccountItems(DateTime start,DateTime end);

        /// <summary>
        /// Takes no arguments and returns the aging report as a sequence.
        /// </summary>
        [OperationContract]
        IEnumerable<ReceivableAgingReportItem> GetReceivableAging();

        [OperationContract]
        IEnumerable<CustomerCreditLimitReportItem> GetCreditLimitReportItems();
    }
}
