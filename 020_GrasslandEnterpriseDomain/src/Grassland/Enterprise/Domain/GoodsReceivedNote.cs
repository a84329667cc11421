using Grassland.Declarative;
using Grassland.Domain;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Grassland.Enterprise.Domain
{
    [AutoNotifyPropertyChanged]
    [AutoDataContract]    
    [KnownType(typeof(GoodsReceivedNoteLine))]
    [Document]
    public class GoodsReceivedNote : GrasslandDocumentable
    {
        /// <summary>
        /// The lines collection starts empty, so a new note never has null lines before any are
        /// added.
        /// </summary>
        public GoodsReceivedNote()
        {
            GoodsReceivedNoteLines = new TrackableCollection<GoodsReceivedNoteLine>();
        }

        [DataMember]
        public string VendorName
        {
            get;
            set;
        }        

        /// <summary>
        /// POID is a display value kept alongside the numeric key. PurchaseOrderId shows its link
        /// using this text.
        /// </summary>
        [Display(Name="Purchase Order ID")]
        [DataMember]
        public string POID
        {
            get;
            set;
        }

        [Display(Name = "Supplier Invoice")]
        [DataMember]
        public string INVID
        {
            get;
            set;
        }

        /// <summary>
        /// This is the foreign key of the associated purchase order. It is non-nullable, so every
        /// note refers to one order.
        /// </summary>
        [Display(Name = "Purchase Order ID")]
        [DisplayLink(LinkDisplayBinding = "POID")]
        [DataMember]
        public int PurchaseOrderId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the value of associated PurchaseOrder
        /// </summary>
        [DataMember]
        public virtual PurchaseOrder PurchaseOrder { get; set; }

        [DataMember]
        public GoodsReceivedNoteStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the value of associated GoodsReceivedNoteLines
        /// </summary>
        [DataMember]
        public virtual TrackableCollection<GoodsReceivedNoteLine> GoodsReceivedNoteLines { get; set; }

        /// <summary>
        /// The store is optional. The selection editor lists Store rows, storing Id and showing
        /// Name.
        /// </summary>
        [Display(Name = "Store")]
        [DataMember]
        [UIHint("Selection", "Name", new object[]{
            "Type", typeof(Store),
            "Key",  "Id",
            "Value", "Name",
            "Header", "Select Store"})]
        public int? StoreId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the value of associated Store.
        /// </summary>
        [DataMember]
        public Store Store { get; set; }

        /// <summary>
        /// This returns null when Store is not loaded. Store is not virtual, so it is not
        /// lazy-loaded and must be included explicitly to get a name.
        /// </summary>
        public string StoreName
        {
            get
            {
                if (this.Store != null)
                    return this.Store.Name;
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the value of associated BranchId
        /// </summary>
        [DataMember]
        public int? BranchId { get; set; }

        /// <summary>
        /// Gets or sets the value of associated Branch.
        /// </summary>
        [DataMember]
        public virtual CompanyBranch Branch { get; set; }
    }
}
