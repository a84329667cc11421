/*
 * A named set of access control details, serialized as an entity whose collection changes are
 * reported to the entity handler. The property setter hooks a change handler onto whatever
 * collection is assigned. That handler records each added or removed detail under the property
 * name "AccessControlDetails". The constructor assigns an empty collection through the setter so
 * tracking starts at once.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains.DTO
{
    [DataContract, AutoNotifyPropertyChanged, AutoDataContract, KnownType(typeof(AccessControlDetail))]
    public class AccessControlDTO : GrasslandStandardEntity
    {
        /// <summary>
        /// The setter moves the change handler onto each collection it is given.
        /// </summary>
        public AccessControlDTO()
        {
            // Assigns through the property, not the field, so the handler is subscribed to this
            // first collection.
            this.AccessControlDetails = new TrackableCollection<AccessControlDetail>();
        }

        private void AccessControlDetails_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are recorded, and only for items that are AccessControlDetail;
            // Replace, Move and Reset fall to default and record nothing.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    e.NewItems
                        .OfType<AccessControlDetail>()
                        .ToList()
                        .ForEach(x =>
                        {
                            EntityHandler.RecordAdditionToCollectionProperties("AccessControlDetails", x);
                        });
                    break;
                case NotifyCollectionChangedAction.Remove:
                    e.OldItems
                        .OfType<AccessControlDetail>()
                        .ToList()
                        .ForEach(x =>
                        {
                            EntityHandler.RecordRemovalFromCollectionProperties("AccessControlDetails", x);
                        });
                    break;
                default:
                    break;
            }
        }

        private TrackableCollection<AccessControlDetail> accessControlDetails;
        [DataMember]
        public virtual TrackableCollection<AccessControlDetail> AccessControlDetails
        {
            get { return accessControlDetails; }
            set
            {
                // Unsubscribing from the old collection first stops its later changes being
                // recorded against this DTO.
                if (accessControlDetails != null) accessControlDetails.CollectionChanged -= AccessControlDetails_CollectionChanged;
                accessControlDetails = value;
                if (accessControlDetails != null) accessControlDetails.CollectionChanged += AccessControlDetails_CollectionChanged;
            }
        }

        [DataMember]
        public string Name { get; set; }
    }
}
