/*
 * Declares a cash-purchase document entity and a line entity. Neither adds data properties of its
 * own beyond what their base classes supply. KnownType lets the data-contract serializer accept
 * PurchaseOrderLine instances with this type.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoNotifyPropertyChanged()]
    [AutoDataContract()]
    [Document(ShortName = "CP", Color = "SteelBlue")]
    [KnownType(typeof(PurchaseOrderLine))]
    public class CashPurchase: GrasslandDocumentable
    {
        public CashPurchase() {; }

        void PurchaseOrderLines_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }
    }


    [AutoNotifyPropertyChanged()]
    [AutoDataContract()]
    public class CashPurchaseLine : GrasslandStandardEntity
    {
        public CashPurchaseLine() { ; }
    }


}
