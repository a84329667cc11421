/*
 * Holds a file attachment as a serializable entity that raises change notifications: its name,
 * path, time added, and the InterestEntity it belongs to, held both as an id and as an object
 * reference. Each setter reads the current value, stores the new one, then passes both to
 * OnPropertyChanged. FileFound and IconBase64 are excluded from the persistence mapping by
 * NotMapped, but they still travel with the data contract. The explicit interface method hands
 * ready-made event arguments to NotifyHelper for raising.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Setters raise change notifications with the old and new value. KnownType lets the data-contract
    /// serializer accept an InterestEntity in AttachmentEntity.
    /// </summary>
    [AutoNotifyPropertyChanged()]
    [AutoDataContract()]
    [KnownType(typeof(InterestEntity))]
    public class Attachment : GrasslandStandardEntity, INotifyPropertyChangedAmendment
    {
        public Attachment()
        {

        }

        string name;
        [DataMember]
        public string Name
        {
            get { return name; }
            // The old value is read before the field is overwritten so that the notification gets both the
            // previous and the new value. Every setter in these files keeps this order.
            set { string oldValue = Name; name = value; OnPropertyChanged(s => Name, oldValue, value); }
        }
        string path;
        [DataMember]
        public string Path
        {
            get { return path; }
            set { string oldValue = Path; path = value; OnPropertyChanged(s => Path, oldValue, value); }
        }
        DateTime addedOn;
        [DataMember]
        public DateTime AddedOn
        {
            get { return addedOn; }
            set { DateTime oldValue = AddedOn; addedOn = value; OnPropertyChanged(s => AddedOn, oldValue, value); }
        }
        /// <summary>
        /// The id and the AttachmentEntity reference below are set independently, and nothing in
        /// this class keeps them in step.
        /// </summary>
        int attachmentEntityId;
        [DataMember]
        public int AttachmentEntityId
        {
            get { return attachmentEntityId; }
            set { int oldValue = AttachmentEntityId; attachmentEntityId = value; OnPropertyChanged(s => AttachmentEntityId, oldValue, value); }
        }
        InterestEntity attachmentEntity;
        [DataMember]
        public InterestEntity AttachmentEntity
        {
            get { return attachmentEntity; }
            set { InterestEntity oldValue = AttachmentEntity; attachmentEntity = value; OnPropertyChanged(s => AttachmentEntity, oldValue, value); }
        }


        /// <summary>
        /// NotMapped with DataMember means the value is serialized for clients but has no stored
        /// column, so it must be filled in again after each load.
        /// </summary>
        bool fileFound;
        [NotMapped]
        [DataMember]
        public bool FileFound
        {
            get { return fileFound; }
            set { bool oldValue = FileFound; fileFound = value; OnPropertyChanged(s => FileFound, oldValue, value); }
        }
        string iconBase64;
        [NotMapped]
        [DataMember]
        public string IconBase64
        {
            get { return iconBase64; }
            set { string oldValue = IconBase64; iconBase64 = value; OnPropertyChanged(s => IconBase64, oldValue, value); }
        }

        /// <summary>
        /// Only reachable through an INotifyPropertyChangedAmendment reference, because it is
        /// implemented explicitly.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            NotifyHelper.RaiseArgEvent(this, args);
        }
    }
}
