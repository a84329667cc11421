/*
 * WCF contract that returns item inquiry report items for a date range.
 */
using System;
using System.Collections.Generic;

namespace ObsaLin.Common
{
    using Grassland.Enterprise.Common;
    using Grassland.Enterprise.Domain;
    using Grassland.Enterprise.Domain.DTO;
    using System.ServiceModel;
    
    [ServiceContract]
    public interface IItemInquiryReportService
    {
        /// <summary>
        /// The operation is exposed to clients as GetItemInquiryReport, not under its C# name
        /// GetReport.
        /// </summary>
        [OperationContract(Name = "GetItemInquiryReport")]
        IEnumerable<ItemInquiryReportItem> GetReport(DateTime start, DateTime end);

    }
}
