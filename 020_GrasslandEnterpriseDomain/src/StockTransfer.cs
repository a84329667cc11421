/*
 * Models a stock transfer document that moves goods between two stores, with its lines, a status
 * and an owning branch. Each store appears twice: once as a nullable id and once as a navigation
 * object. The read-only name properties read only the object, so they stay null while it is unset,
 * even if the id is set. Applied to 7 and 3, the Document attribute's formats would give STT0007
 * and -03.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System;
using System.CodeDom;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    [Document(Name = "Stock Transfer", DocumentTypeName = "StockTransfer", DocumentIdFormat = "STT{0:D4}", RevisionFormat = "-{0:D2}"), 
     AutoNotifyPropertyChanged, 
     AutoDataContract]
    public partial class StockTransfer : GrasslandDocumentable
    {
        public StockTransfer() : base()
        {
            // Starts with an empty collection, so lines can be added right away without a null
            // check.
            this.StockTransferLines = new TrackableCollection<StockTransferLine>();
        }

        [DataMember]
        public TrackableCollection<StockTransferLine> StockTransferLines { get; set; }
        [UIHint("Selection", "Name", "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "Select Source Store")]
        [Display(Name = "Source Store")]
        [DataMember]
        public int? SourceStoreId { get; set; }

        [DataMember]
        public Store SourceStore { get; set; }

        public string SourceStoreName
        {
            get
            {
                if (this.SourceStore != null)
                {
                    return this.SourceStore.Name;
                }
                return null;
            }
        }

        /// <summary>
        /// Uses the same selection hint as the source store, differing only in its header, so both
        /// stores are picked from Store.
        /// </summary>
        [UIHint("Selection", "Name", "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "Select Destination Store")]
        [Display(Name = "Destination Store")]
        [DataMember]
        public int? DestinationStoreId { get; set; }

        [DataMember]
        public Store DestinationStore { get; set; }

        public string DestinationStoreName
        {
            get
            {
                if (this.DestinationStore != null)
                {
                    return this.DestinationStore.Name;
                }
                return null;
            }
        }

        [DataMember]
        public StockTransferStatus Status { get; set; }

        [DataMember]
        public int? BranchId { get; set; }

        [DataMember]
        public virtual CompanyBranch Branch { get; set; }
    }
}
