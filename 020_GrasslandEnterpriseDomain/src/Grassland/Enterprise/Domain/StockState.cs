/*
 * Audited lookup entity naming a stock state with a free-text description; StockTransaction refers
 * to it through StockStateId.
 */
namespace Grassland.Enterprise.Domain
{
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using Grassland.Domain;
    using Grassland.Declarative;

    [DataContract()]
    [AutoDataContract()]
    [AutoNotifyPropertyChanged()]
    public partial class StockState : GrasslandAuditable
    {
        [DataMember()]
        public string Name { get; set; }

        [DataMember()]
        public string Description { get; set; }
    }
}
