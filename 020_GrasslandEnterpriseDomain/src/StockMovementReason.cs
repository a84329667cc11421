/*
 * Defines an auditable record explaining a stock movement, with multiline description and reason
 * texts and a ReasonType that classifies it.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    [DataContract]
    public class StockMovementReason : GrasslandAuditable
    {
        /// <summary>
        /// MultilineText is display metadata only; it neither limits nor validates the text.
        /// </summary>
        [DataType(DataType.MultilineText)]
        [DataMember]
        public string Description { get; set; }

        [DataType(DataType.MultilineText)]
        [DataMember]
        public string Reason { get; set; }

        [DataMember]
        public ReasonType Type { get; set; }
    }
}
