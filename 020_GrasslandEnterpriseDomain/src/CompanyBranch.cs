/*
 * Holds one branch of a company as a persisted entity that is serialized by data contract and
 * reports a change from every property setter. Each setter works in the same order. It reads the
 * old value through the getter, stores the new value in the backing field, then hands four things
 * to NotificationAmender<CompanyBranch>.OnPropertyChanged: the property name, the old value, the
 * assigned value and the value read back. The explicit
 * INotifyPropertyChangedAmendment.NotifyPropertyChanged method raises prepared change arguments as
 * an event on this instance through NotifyHelper.RaiseArgEvent. Each foreign-key id and its
 * navigation object form a separate pair, and each member of a pair is set on its own.
 */
namespace Grassland.Enterprise.Domain
{
    using Declarative;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;
    using Grassland.Domain;
    using Grassland.Foundation;


    /// <summary>
    /// This class represents the object layer
    /// for the [CompanyBranch] table.
    /// </summary>
    [AutoDataContract, AutoNotifyPropertyChanged]
    [DataContract]
    public class CompanyBranch : GrasslandAuditable, INotifyPropertyChangedAmendment
    {
        private string name;

        /// <summary>
        /// Required makes annotation-based validation reject a branch whose name is null, empty or
        /// whitespace; the setter itself checks nothing and accepts any value.
        /// </summary>
        [DataMember]
        [Required]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // The old value is read before the field is overwritten; reading it afterwards
                // would make the old and new values passed below identical.
                var oldValue = this.Name;
                this.name = value;
                // The last argument re-reads the property after the store, so the amender gets
                // what the getter now returns, which with this plain field getter equals value.
                global::Grassland.Declarative.NotificationAmender<CompanyBranch>.OnPropertyChanged(this, "Name", oldValue, value, this.Name);
            }
        }

        private string address;

        [DataMember]
        [DataType(DataType.MultilineText)]
        public string Address
        {
            get
            {
                return this.address;
            }
            set
            {
                var oldValue = this.Address;
                this.address = value;
                global::Grassland.Declarative.NotificationAmender<CompanyBranch>.OnPropertyChanged(this, "Address", oldValue, value, this.Address);
            }
        }

        private string phone;

        [DataMember]
        public string Phone
        {
            get
            {
                return this.phone;
            }
            set
            {
                var oldValue = this.Phone;
                this.phone = value;
                global::Grassland.Declarative.NotificationAmender<CompanyBranch>.OnPropertyChanged(this, "Phone", oldValue, value, this.Phone);
            }
        }

        private string fax;

        [DataMember]
        public string Fax
        {
            get
            {
                return this.fax;
            }
            set
            {
                var oldValue = this.Fax;
                this.fax = value;
                global::Grassland.Declarative.NotificationAmender<CompanyBranch>.OnPropertyChanged(this, "Fax", oldValue, value, this.Fax);
            }
        }

        /// <summary>
        /// CompanyId and Company are not kept in step here: setting one leaves the other unchanged,
        /// so a caller changing the owning company must keep the id and the object consistent
        /// itself.
        /// </summary>
        private Nullable<int> companyId;

        [DataMember]
        public Nullable<int> CompanyId
        {
            get
            {
                return this.companyId;
            }
            set
            {
                var oldValue = this.CompanyId;
                this.companyId = value;
                global::Grassland.Declarative.NotificationAmender<CompanyBranch>.OnPropertyChanged(this, "CompanyId", oldValue, value, this.CompanyId);
            }
        }

        private CompanyProfile company;

        [DataMember]
        public CompanyProfile Company
        {
            get
            {
                return this.company;
            }
            set
            {
                var oldValue = this.Company;
                this.company = value;
                global::Grassland.Declarative.NotificationAmender<CompanyBranch>.OnPropertyChanged(this, "Company", oldValue, value, this.Company);
            }
        }

        private Nullable<int> storeId;

        /// <summary>
        /// The control parameters alternate name and value: a Selection control listing Store
        /// items, keyed by Id, showing Name, with "(No Store)" as the header entry, matching a
        /// nullable id that can hold no store.
        /// </summary>
        [DataMember]
        [UIHint(uiHint: "Selection", presentationLayer: "",
                controlParameters: new object[] { "Type", typeof(Store), "Key", "Id", "Value", "Name", "Header", "(No Store)" })]
        public Nullable<int> StoreId
        {
            get
            {
                return this.storeId;
            }
            set
            {
                var oldValue = this.StoreId;
                this.storeId = value;
                global::Grassland.Declarative.NotificationAmender<CompanyBranch>.OnPropertyChanged(this, "StoreId", oldValue, value, this.StoreId);
            }
        }

        private Store store;

        [DataMember]
        public Store Store
        {
            get
            {
                return this.store;
            }
            set
            {
                var oldValue = this.Store;
                this.store = value;
                global::Grassland.Declarative.NotificationAmender<CompanyBranch>.OnPropertyChanged(this, "Store", oldValue, value, this.Store);
            }
        }

        public CompanyBranch()
        {
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// This is an explicit implementation, so it can only be reached through an
        /// INotifyPropertyChangedAmendment reference. It does no filtering and passes the arguments
        /// unchanged, together with this instance, to NotifyHelper.RaiseArgEvent.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(global::System.ComponentModel.PropertyChangedEventArgs args)
        {
            global::Grassland.Declarative.NotifyHelper.RaiseArgEvent(this, args);
        }

        #endregion
    }
}
