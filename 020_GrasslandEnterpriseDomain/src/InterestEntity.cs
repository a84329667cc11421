/*
 * Describes data attached to some other record, which is identified by EntityName and EntityId,
 * along with the record's attachments, tags and an optional note.
 */
using System;
using System.Collections.Generic;
using Grassland.Foundation;
using Grassland.Domain;
using System.Runtime.Serialization;
using Grassland.Declarative;

namespace Grassland.Enterprise.Domain
{
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    [DataContract]
    [KnownType(typeof(Attachment))]
    public class InterestEntity : GrasslandStandardEntity
    {
        /// <summary>
        /// Both collections start empty, so items can be added without a null check; Note is left
        /// null until one is assigned.
        /// </summary>
        public InterestEntity()
        {
            Attachments = new TrackableCollection<Attachment>();
            Tags = new List<Tag>();

        }

        [DataMember]
        public String EntityName { get; set; }
        [DataMember]
        public int EntityId { get; set; }
        [DataMember]
        public TrackableCollection<Attachment> Attachments { get; set; }
        [DataMember]
        public ICollection<Tag> Tags { get; set; }
        
        [DataMember]
        public Note Note { get; set; }
    }
}
