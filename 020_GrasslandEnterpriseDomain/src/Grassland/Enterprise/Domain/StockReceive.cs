/*
 * Stock Receive document header: the store and branch that take in stock, a status, and a
 * collection of StockReceiveLine rows. StoreName is read from the attached Store object, not from
 * StoreId. The id format STR{0:D4} gives STR0012 for 12, and the revision format -{0:D2} gives -03
 * for 3.
 */
namespace Grassland.Enterprise.Domain
{
    using Grassland.Declarative;
    using Grassland.Domain;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    
    [AutoDataContract()]
    [AutoNotifyPropertyChanged()]
    [Document(
        Name = "Stock Receive",
        DocumentTypeName = "StockReceive",
        DocumentIdFormat = "STR{0:D4}",
        RevisionFormat = "-{0:D2}")]
    public partial class StockReceive : GrasslandDocumentable
    {
        public StockReceive()
        {
            // An empty collection from the start means new documents can take lines at once; the
            // setter can still swap it out.
            StockReceiveLines = new TrackableCollection<StockReceiveLine>();
        }

        [DataMember()]
        public TrackableCollection<StockReceiveLine> StockReceiveLines { get; set; }

        /// <summary>
        /// The trailing UIHint arguments pair up as keys and values: Type Store, Key Id, Value
        /// Name, Header Select Store.
        /// </summary>
        [Display(Name = "Store")]
        [UIHint("Selection", "Name",
            "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "Select Store")]
        [DataMember()]
        public int? StoreId { get; set; }

        [DataMember()]
        public Store Store { get; set; }

        [DataMember()]
        public StockReceiveStatus Status { get; set; }

        public string StoreName
        {
            get
            {
                // Only the loaded Store object is consulted, so a set StoreId with no Store
                // attached still yields null.
                if (Store != null)
                {
                    return Store.Name.ToString();
                }

                return null;
            }
        }

        [DataMember()]
        public int? BranchId { get; set; }

        [DataMember()]
        public virtual CompanyBranch Branch { get; set; }
    }
}
