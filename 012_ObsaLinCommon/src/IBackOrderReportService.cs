/*
 * WCF contract that returns back order report items.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace ObsaLin.Common
{
    using Common;
    using Grassland.Domain;
    using Grassland.Foundation;
    using Grassland.Enterprise.Domain.DTO;

    [ServiceContract]
    public interface IBackOrderReportService
    {
        /// <summary>
        /// Takes no arguments and returns a list of report items.
        /// </summary>
        [OperationContract]
        List<BackOrderReportItem> PrepareBackOrderReport();
    }
}
