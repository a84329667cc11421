/*
 * Holds a company's profile, including its logo image and its collection of branches, as a
 * persisted, serializable entity whose setters report changes. Stored properties follow the same
 * sequence: read the old value, store the new one, then notify through
 * NotificationAmender<CompanyProfile>. The explicit
 * INotifyPropertyChangedAmendment.NotifyPropertyChanged forwards prepared arguments to
 * NotifyHelper.RaiseArgEvent. RegistrationNumber is different: it has no backing field and lives
 * in the inherited Dynamic property bag, outside both the table mapping and the data contract.
 * TaxRate is a static constant rather than instance data.
 */
namespace Grassland.Enterprise.Domain
{
    using Declarative;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;
    using Grassland.Domain;
using Grassland.Foundation;


    /// <summary>
    /// This class represents the object layer
    /// for the [CompanyProfile] table.
    /// </summary>
    [AutoDataContract, AutoNotifyPropertyChanged]
    [DataContract]
    public class CompanyProfile : GrasslandStandardEntity, INotifyPropertyChangedAmendment
    {
        private string name;

        /// <summary>
        /// Required makes annotation-based validation reject a profile whose name is null, empty or
        /// whitespace; the setter does not check it.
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
                var oldValue = this.Name;
                this.name = value;
                global::Grassland.Declarative.NotificationAmender<CompanyProfile>.OnPropertyChanged(this, "Name", oldValue, value, this.Name);
            }
        }

        private byte[] logo;

        /// <summary>
        /// MaxLength with no argument requests the largest length the store allows, and the column
        /// type is pinned to image, so the byte array is stored in an image column.
        /// </summary>
        [DataMember]
        [MaxLength]
        [Display(Name = "Business Logo")]
        [Column(TypeName = "image")]
        public byte[] Logo
        {
            get
            {
                return this.logo;
            }
            set
            {
                // The old and new values handed on are array references. Assigning a different
                // array is reported, but changing bytes inside the existing array goes through no
                // setter and is not reported.
                var oldValue = this.Logo;
                this.logo = value;
                global::Grassland.Declarative.NotificationAmender<CompanyProfile>.OnPropertyChanged(this, "Logo", oldValue, value, this.Logo);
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
                global::Grassland.Declarative.NotificationAmender<CompanyProfile>.OnPropertyChanged(this, "Address", oldValue, value, this.Address);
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
                global::Grassland.Declarative.NotificationAmender<CompanyProfile>.OnPropertyChanged(this, "Phone", oldValue, value, this.Phone);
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
                global::Grassland.Declarative.NotificationAmender<CompanyProfile>.OnPropertyChanged(this, "Fax", oldValue, value, this.Fax);
            }
        }

        /// <summary>
        /// LogoType is a separate string with no link to Logo in this class; nothing here sets or
        /// checks it when Logo changes.
        /// </summary>
        private string logoType;

        [DataMember]
        public string LogoType
        {
            get
            {
                return this.logoType;
            }
            set
            {
                var oldValue = this.LogoType;
                this.logoType = value;
                global::Grassland.Declarative.NotificationAmender<CompanyProfile>.OnPropertyChanged(this, "LogoType", oldValue, value, this.LogoType);
            }
        }

        private string email;

        [DataMember]
        [DataType(DataType.EmailAddress)]
        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                var oldValue = this.Email;
                this.email = value;
                global::Grassland.Declarative.NotificationAmender<CompanyProfile>.OnPropertyChanged(this, "Email", oldValue, value, this.Email);
            }
        }

        /// <summary>
        /// Static, read-only and without DataMember, so it belongs to no instance's data or
        /// contract and returns 0.0 to every caller.
        /// </summary>
        public static double TaxRate
        {
            get
            {
                return 0.0d;
            }
        }

        private TrackableCollection<CompanyBranch> branches;

        [DataMember]
        public TrackableCollection<CompanyBranch> Branches
        {
            get
            {
                return this.branches;
            }
            // Only assigning a new collection is reported here; adding or removing branches in the
            // existing collection does not pass through this setter.
            set
            {
                var oldValue = this.Branches;
                this.branches = value;
                global::Grassland.Declarative.NotificationAmender<CompanyProfile>.OnPropertyChanged(this, "Branches", oldValue, value, this.Branches);
            }
        }

        /// <summary>
        /// NotMapped keeps this out of the table mapping and IgnoreDataMember keeps it out of the
        /// data contract, so the value is held only as the "RegistrationNumber" entry in the
        /// inherited Dynamic bag.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public string RegistrationNumber
        {
            get
            {
                // Checking the key first means a profile whose bag never held the entry returns
                // null instead of asking GetProperty for a missing key.
                if (Dynamic.ContainsProperty("RegistrationNumber"))
                {
                    return Dynamic.GetProperty<string>("RegistrationNumber");
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // The old value is read through the getter, so a number that was never set is
                // reported as an old value of null.
                var oldValue = this.RegistrationNumber;
                Dynamic.SetProperty("RegistrationNumber", value);
                // The change goes out through two calls in order: first the inherited
                // OnPropertyChanged by name, then the amender with old and new values. Removing
                // either call drops that path of notification.
                OnPropertyChanged("RegistrationNumber");
                global::Grassland.Declarative.NotificationAmender<CompanyProfile>.OnPropertyChanged(this, "RegistrationNumber", oldValue, value, this.RegistrationNumber);
            }
        }
        public CompanyProfile()
        {
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Explicit interface implementation that passes the arguments straight to
        /// NotifyHelper.RaiseArgEvent together with this instance.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(global::System.ComponentModel.PropertyChangedEventArgs args)
        {
            global::Grassland.Declarative.NotifyHelper.RaiseArgEvent(this, args);
        }

        #endregion
    }
}
