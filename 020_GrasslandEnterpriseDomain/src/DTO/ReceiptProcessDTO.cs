/*
 * Data contract pairing a receipt with the documents it pays, each given as an integer and a
 * string; both stay null until a caller sets them.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO{

    [DataContract]
    [AutoDataContract]
    public class ReceiptProcessDTO:GrasslandEntity
    {
        public ReceiptProcessDTO():base()
        {
        }
        [DataMember]
        public Receipt Receipt { get; set; }
        [DataMember]
        public List<Tuple<int,string>> PaidDocumentList { get; set; }
    }
}
