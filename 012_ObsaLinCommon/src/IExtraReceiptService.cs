/*
 * WCF contract that processes a receipt and reports payment items for a date range.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace ObsaLin.Common
{
    using Grassland.Domain;
    using Grassland.Foundation;

    [ServiceContract]
    public interface IExtraReceiptService
    {
        /// <summary>
        /// Takes the receipt together with a list of int and string pairs for the paid documents,
        /// and returns a Receipt.
        /// </summary>
        [OperationContract]
        Receipt Process(Receipt model,List<System.Tuple<int,string>> paidDocumentList);

        /// <summary>
        /// Takes start and end dates.
        /// </summary>
        [OperationContract]
        IEnumerable<PaymentReportItem> GetReportItems(DateTime start, DateTime end);


    }
}
