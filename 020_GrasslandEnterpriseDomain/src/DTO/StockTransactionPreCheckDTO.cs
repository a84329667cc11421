/*
 * Data contracts for checking a stock transaction before it is carried out: the request names the
 * store, direction and items, each item carries its own pass flag, and the request combines those
 * flags into one result.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain.DTO{
    [DataContract]
    [AutoDataContract]
    public class StockTransactionPreCheckDTO:GrasslandEntity {
        ///<summary>
        ///工作仓库的仓库ID
        ///如果发货的时候，本参数可能会传递null； 收货的时候，因为找不到具体仓库，所以传递 -1；
        ///</summary>
        [DataMember]
        public int? StoreId { get; set; }
        [DataMember]
        public List<StockTransactionPreCheckItem> Items { get; set; }
        /// <summary>
        /// Not marked DataMember, so it is recomputed on each read rather than serialized; a null
        /// list yields false, but an empty list yields true because All holds for no elements.
        /// </summary>
        public bool Pass { get { return Items != null ? Items.All(x => x.Pass == true) : false; }}
        [DataMember]
        public StockTransactionPreCheckDirection Direction { get; set; }
    }
    [DataContract]
    [AutoDataContract]
    public class StockTransactionPreCheckItem
    {
        [DataMember]
        public int? ProductId { get; set; }
        [DataMember]
        public string Serial { get; set; }
        [DataMember]
        public double Quantity { get; set; }
        [DataMember]
        public bool Pass { get; set; }
    }
}
