/*
 * WCF contract that returns inventory sales report items for a date range.
 */
using Grassland.Enterprise.Domain.DTO;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace ObsaLin.Common
{
    [ServiceContract]
    public interface IInventorySalesReportService
    {
        /// <summary>
        /// Takes start and end dates and returns a sequence.
        /// </summary>
        [OperationContract]
        IEnumerable<InventorySalesReportItem> GetReport(DateTime start, DateTime end); 
    }
}
