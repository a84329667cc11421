/*
 * Holds a serializable profile record: an id, a last-updated timestamp, and property names with
 * their values kept both as a string and as bytes. Each setter keeps the previous value, stores
 * the new one, then hands the property name, old value, new value and re-read current value to
 * NotificationAmender. Change notifications reach subscribers through NotifyPropertyChanged, which
 * invokes the handlers collected by the explicitly implemented PropertyChanged event.
 */
namespace Grassland.Domain
{
    [Declarative.AutoDataContract()]
    [Declarative.AutoNotifyPropertyChanged()]
    [Declarative.DataContextName(Name = "Data")]
    [System.Runtime.Serialization.DataContract()]
    public class Profile : System.ComponentModel.INotifyPropertyChanged, Declarative.INotifyPropertyChangedAmendment
    {
        private int id;
        private System.DateTime lastUpdatedDate;
        private string propertyNames;
        private string propertyValuesString;
        private byte[] propertyValuesBinary;
        /// <summary>
        /// Backing delegate for the explicit PropertyChanged event. It is not marked DataMember, so
        /// under the DataContract attribute the serializer skips it and subscribers are never
        /// serialized with the profile.
        /// </summary>
        internal System.ComponentModel.PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        event System.ComponentModel.PropertyChangedEventHandler System.ComponentModel.INotifyPropertyChanged.PropertyChanged
        {
            // The event is implemented explicitly, so code must see the profile as
            // INotifyPropertyChanged to subscribe.
            add
            {
                this.propertyChanged += value;
            }

            remove
            {
                this.propertyChanged -= value;
            }
        }

        /// <summary>
        /// Gets or sets the Id property value.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public int Id
        {
            get
            {
                return this.id;
            }

            set
            {
                // Read through the getter before the field is overwritten, so the old value passed
                // on below is the one subscribers last saw.
                int oldValue = this.Id;
                this.id = value;
                // The last argument re-reads the property after the store; with this plain
                // field-backed getter it equals value.
                Declarative.NotificationAmender<Profile>.OnPropertyChanged<int>(this, "Id", oldValue, value, this.Id);
            }
        }

        /// <summary>
        /// Gets or sets the LastUpdatedDate property value.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public System.DateTime LastUpdatedDate
        {
            get
            {
                return this.lastUpdatedDate;
            }

            set
            {
                System.DateTime oldValue = this.LastUpdatedDate;
                this.lastUpdatedDate = value;
                Declarative.NotificationAmender<Profile>.OnPropertyChanged<System.DateTime>(this, "LastUpdatedDate", oldValue, value, this.LastUpdatedDate);
            }
        }

        /// <summary>
        /// Gets or sets the PropertyNames property value.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public string PropertyNames
        {
            get
            {
                return this.propertyNames;
            }

            set
            {
                // Null is allowed here; a change from null to a string, or back, still goes
                // through the same notification call.
                string oldValue = this.PropertyNames;
                this.propertyNames = value;
                Declarative.NotificationAmender<Profile>.OnPropertyChanged<string>(this, "PropertyNames", oldValue, value, this.PropertyNames);
            }
        }

        /// <summary>
        /// Gets or sets the PropertyValuesString property value.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public string PropertyValuesString
        {
            get
            {
                return this.propertyValuesString;
            }

            set
            {
                string oldValue = this.PropertyValuesString;
                this.propertyValuesString = value;
                Declarative.NotificationAmender<Profile>.OnPropertyChanged<string>(this, "PropertyValuesString", oldValue, value, this.PropertyValuesString);
            }
        }

        /// <summary>
        /// Gets or sets the PropertyValuesBinary property value.
        /// </summary>
        [System.Runtime.Serialization.DataMember()]
        public byte[] PropertyValuesBinary
        {
            get
            {
                return this.propertyValuesBinary;
            }

            set
            {
                // Only replacing the whole array goes through this setter; writing into its
                // elements does not, so in-place byte changes send no notification.
                byte[] oldValue = this.PropertyValuesBinary;
                this.propertyValuesBinary = value;
                Declarative.NotificationAmender<Profile>.OnPropertyChanged<byte[]>(this, "PropertyValuesBinary", oldValue, value, this.PropertyValuesBinary);
            }
        }

        /// <summary>
        /// Raises model changed event
        /// </summary>
        /// <param name="propertyName">Property name</param>
        void Declarative.INotifyPropertyChangedAmendment.OnPropertyChanged(string propertyName)
        {
            // Builds nothing itself: the name and this instance are passed to
            // NotifyHelper.RaiseEvent.
            Declarative.NotifyHelper.RaiseEvent(this, propertyName);
        }

        /// <summary>
        /// Notifies that the value for the specified property has changed.
        /// </summary>
        /// <param name="args">Property argument</param>
        void Declarative.INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            // With no subscribers the delegate field is null, so the call is skipped instead of
            // throwing a NullReferenceException.
            if ((this.propertyChanged != null))
                this.propertyChanged(this, args);
        }
    }
}
