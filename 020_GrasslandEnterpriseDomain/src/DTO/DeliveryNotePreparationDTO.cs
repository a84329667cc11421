/*
 * Bundles an invoice id, a delivery note id and the DeliveryNote entity, each exposed as a
 * DataMember for data-contract serialization.
 */
using Grassland.Domain.DTO;
using Grassland.Foundation;
using Grassland.Domain;
using System.Runtime.Serialization;
using Grassland.Declarative;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract()]
    [DataContract]
    public class DeliveryNotePreparationDTO : GrasslandEntity
    {
        [DataMember]
        public int InvoiceId { get; set; }
        [DataMember]
        public int DeliveryNoteId { get; set; }
        [DataMember]
        public DeliveryNote DeliveryNote { get; set; }
    }
}
