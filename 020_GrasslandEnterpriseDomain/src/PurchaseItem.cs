using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// An item as it is ordered from a vendor: its order code, description, unit and price, and
    /// the product it is received as.
    /// </summary>
    [AutoNotifyPropertyChanged, AutoDataContract]
    public class PurchaseItem : GrasslandAuditable
    {
        [DataMember]
        public string OrderCode { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Unit { get; set; }

        [DataMember]
        public decimal? UnitPrice { get; set; }

        [DataMember]
        public int? ProductId { get; set; }

        [DataMember]
        public virtual Product Product { get; set; }
    }
}
