/*
 * Models a named user group whose NorrilorUsers collection reports each added or removed user to
 * EntityHandler under the NorrilorUsers property name. The property setter moves the
 * CollectionChanged subscription from the old collection to the new one, so only the current
 * collection's edits are recorded.
 */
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

        private TrackableCollection<NorrilorUser> norrilorUsers;
        [DataMember]
        public virtual TrackableCollection<NorrilorUser> NorrilorUsers
        {
            get { return norrilorUsers; }
            set
            {
                // Unsubscribing from the outgoing collection stops later edits to a replaced
                // collection from still being recorded against this group.
                if (norrilorUsers != null) norrilorUsers.CollectionChanged -= Users_CollectionChanged;
                norrilorUsers = value;
                if (norrilorUsers != null) norrilorUsers.CollectionChanged += Users_CollectionChanged;
            }
        }

        /// <summary>
        /// The setter moves the change handler onto each NorrilorUsers collection it is given.
        /// </summary>
        public UserGroup()
        {
            NorrilorUsers = new TrackableCollection<NorrilorUser>();
        }

        private void Users_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are recorded; Replace, Move and Reset notifications fall through
            // the switch with nothing recorded.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    // OfType skips any item that is not a NorrilorUser, and ToList takes a copy of
                    // the matching items before ForEach runs over them.
                    e.NewItems.OfType<NorrilorUser>().ToList().ForEach(x => EntityHandler.RecordAdditionToCollectionProperties(nameof(NorrilorUsers), x));
                    break;

                case NotifyCollectionChangedAction.Remove:
                    e.OldItems.OfType<NorrilorUser>().ToList().ForEach(x => EntityHandler.RecordRemovalFromCollectionProperties(nameof(NorrilorUsers), x));
                    break;
            }
        }
    }
}
