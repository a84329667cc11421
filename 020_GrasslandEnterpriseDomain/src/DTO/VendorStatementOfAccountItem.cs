/*
 * Carries one row of a vendor statement of account: the source document's type, id and link,
 * dates, description, credit, debit and balance. A query model narrows the shared query criteria
 * to one vendor.
 */
using Grassland.Declarative;
using Grassland.Domain;

using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO
{
    [AutoDataContract]
    public class VendorStatementOfAccountItem : GrasslandEntity
    {
        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string DocumentId { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Credit and Debit are nullable while Balance is not, so a row can leave either side empty
        /// but always carries a balance, which defaults to zero.
        /// </summary>
        [DataMember]
        public decimal? Credit { get; set; }

        [DataMember]
        public decimal? Debit { get; set; }

        [DataMember]
        public decimal Balance { get; set; }

        [DataMember]
        public DateTime CreatedOn { get; set; }
        [DataMember]
        public EntityLink Document { get; set; }
    }

    public class VendorStatementofAccountItemQueryModel : QueryModel
    {
        public int VendorId { get; set; }
    }
}
