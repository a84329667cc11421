/*
 * Pairs a document id with the list of stock rows selected under it, as a data contract.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    [DataContract]
    public class WorkInProgressDocumentSelectionItem : GrasslandStandardEntity
    {
        [DataMember]
        public string DocumentId
        {
            get; set;
        }

        /// <summary>
        /// Stocks is never initialized here, so it stays null until it is assigned.
        /// </summary>
        [DataMember]
        public List<Stock> Stocks
        {
            get; set;
        }
    }
}
