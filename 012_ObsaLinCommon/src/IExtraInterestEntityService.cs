/*
 * WCF contract that fetches an InterestEntity for an entity name and id.
 */
using System;

namespace ObsaLin.Common
{
    using Common;
    using Grassland.Domain;
    using Grassland.Foundation;
 
    using System.ServiceModel;
    using Grassland.Enterprise.Domain;
 
    [ServiceContract]
    public interface IExtraInterestEntityService
    {
        /// <summary>
        /// Both operations take the same entity name and id pair, so they differ only in what comes
        /// back.
        /// </summary>
        [OperationContract]
        InterestEntity GetInterestWithAttachments(string entity, Int32 entityId);

        [OperationContract]
        InterestEntity GetInterestWithNote(string entity, Int32 entityId);
    }
}
