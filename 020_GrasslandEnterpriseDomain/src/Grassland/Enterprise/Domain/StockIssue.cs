/*
 * Stock Issue document header: the store and branch an issue belongs to, its status, and a
 * collection of StockIssueLine rows. Store and Branch are object references kept beside the
 * nullable StoreId and BranchId keys, and StoreName reads through the Store object. The id format
 * STI{0:D4} pads an integer to four digits, so 12 gives STI0012.
 */
namespace Grassland.Enterprise.Domain
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using Grassland.Domain;
    using Grassland.Declarative;
    using Newtonsoft.Json;
    using Microsoft.Practices.Unity;

    [AutoDataContract()]
    [AutoNotifyPropertyChanged()]
    [Document(
        Name = "Stock Issue",
        DocumentTypeName = "StockIssue",
        DocumentIdFormat = "STI{0:D4}",
        RevisionFormat = "-{0:D2}")]
    public partial class StockIssue : GrasslandDocumentable
    {
        public StockIssue()
        {
            // Starting with an empty collection lets lines be added without a null check; the
            // public setter can still replace it.
            StockIssueLines = new TrackableCollection<StockIssueLine>();
        }

        [DataMember()]
        public TrackableCollection<StockIssueLine> StockIssueLines { get; set; }

        /// <summary>
        /// UIHint control parameters are read as key/value pairs: Type is Store, Key is Id, Value
        /// is Name, Header is Select Store.
        /// </summary>
        [Display(Name = "Store")]
        [UIHint("Selection", "Name",
            "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "Select Store")]
        [DataMember()]
        public int? StoreId { get; set; }

        [DataMember()]
        public Store Store { get; set; }

        [DataMember()]
        public StockIssueStatus Status { get; set; }

        public string StoreName
        {
            get
            {
                // StoreId alone is not enough here: with only the key set and no Store object
                // attached, the name is still null.
                if (Store != null)
                {
                    return Store.Name;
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
