using Grassland.Declarative;
using Grassland.Domain;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;

namespace FileOrganizer.Domains
{
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    [KnownType(typeof(NorrilorUser))]
    [DataContract]
    [DataContextName(Name = "FileOrganizerData")]
    public class UserGroup : GrasslandAuditable
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public virtual TrackableCollection<NorrilorUser> NorrilorUsers { get; set; }

        /// <summary>
        /// The handler is attached only to the collection created here; assigning a new
        /// NorrilorUsers collection later leaves it without change recording.
        /// </summary>
        public UserGroup()
        {
            NorrilorUsers = new TrackableCollection<NorrilorUser>();
            NorrilorUsers.CollectionChanged += Users_CollectionChanged;
        }

        /// <summary>
        /// Records each added or removed user with EntityHandler so membership changes can be
        /// persisted. Replace, Move and Reset actions are not recorded.
        /// </summary>
        private void Users_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    // ToList takes a copy before the loop, so the handler never walks the live
                    // event list.
                    e.NewItems.OfType<NorrilorUser>().ToList().ForEach(x => EntityHandler.RecordAdditionToCollectionProperties(nameof(NorrilorUsers), x));
                    break;

                case NotifyCollectionChangedAction.Remove:
                    e.OldItems.OfType<NorrilorUser>().ToList().ForEach(x => EntityHandler.RecordRemovalFromCollectionProperties(nameof(NorrilorUsers), x));
                    break;
            }
        }
    }
}
