/*
 * Holds a purchase request as a data contract: an id, the requester, a date, a reference and its
 * line items, each marked DataMember so it is carried when the object is serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BusinessAPI
{
    [DataContract]
    public class PurchaseRequest
    {
        public PurchaseRequest() {
            // Items starts as an empty list so new requests can add items without a null check.
            // Data-contract deserialization does not run constructors, so Items is null when an
            // incoming message leaves it out.
            Items = new List<PurchaseRequestItem>();
        }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public List<PurchaseRequestItem> Items { get; set; }
        /// <summary>
        /// Request By
        /// </summary>
        [DataMember]
        public string RequestBy { get; set; }

        /// <summary>
        /// Request Date
        /// </summary>
        [DataMember]
        public DateTime RequestOn { get; set; }

        /// <summary>
        /// Reference of request
        /// </summary>
        [DataMember]
        public string Reference { get; set; }
    }
}
