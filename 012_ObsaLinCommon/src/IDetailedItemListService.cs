/*
 * WCF contract with one operation that returns a detail item list.
 */
using System.ServiceModel;

namespace ObsaLin.Common
{
    using Common;
    using Grassland.Domain;
    using Grassland.Foundation;
    using Grassland.Enterprise.Domain.DTO;

    [ServiceContract]
    public interface IDetailedItemListService
    {
        /// <summary>
        /// Returns a single DetailItemListItem, not a collection.
        /// </summary>
        [OperationContract]
        DetailItemListItem PrepareDetailItemList();
    }
}
