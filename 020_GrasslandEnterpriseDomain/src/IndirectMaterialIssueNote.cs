/*
 * Defines a document for issuing indirect material from an optional store, holding a tracked
 * collection of lines and a status. The lines property setter moves a CollectionChanged handler
 * from the old collection to the new one. The constructor assigns an empty collection through that
 * setter, so a new note starts with a subscribed list. The handler reports added lines that have
 * no Id yet, and every removed line, to EntityHandler under the property name
 * "IndirectMaterialIssueNoteLines".
 */
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// 间接性领料单
    /// </summary>
    [DisplayName("Indirect MI")]
    [AutoNotifyPropertyChanged]
    [UIPresentation(Color = "IndianRed", ShortName = "IMIN")]
    [AutoDataContract]
    [Document(Name = "Indirect Material Issue Note", DocumentTypeName = "IndirectMaterialIssueNote", DocumentIdFormat = "IMIN {0:D5}", RevisionFormat = "-{0:D2}")]
    [DataContract]
    public class IndirectMaterialIssueNote : GrasslandDocumentable
    {
        /// <summary>
        /// Assigned only through the property setter, including from the constructor, so the
        /// handler subscription always follows the collection held here.
        /// </summary>
        private TrackableCollection<IndirectMaterialIssueNoteLine> indirectMaterialIssueNoteLines;
        [DataMember]
        public TrackableCollection<IndirectMaterialIssueNoteLine> IndirectMaterialIssueNoteLines
        {
            get
            {
                return indirectMaterialIssueNoteLines;
            }
            set
            {
                // Unsubscribing stops a replaced collection's later changes from still being
                // recorded against this note.
                if (this.indirectMaterialIssueNoteLines != null)
                    this.indirectMaterialIssueNoteLines.CollectionChanged -= IndirectMaterialIssueNoteLines_CollectionChanged;
                this.indirectMaterialIssueNoteLines = value;
                // A null value is accepted; the field then holds null and no handler is attached.
                if (value != null)
                    value.CollectionChanged += IndirectMaterialIssueNoteLines_CollectionChanged;
            }
        }

        //仓库
        [DataMember]
        public int? StoreId { get; set; }
        [DataMember]
        public Store Store { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public IndirectMaterialIssueNoteStatus Status { get; set; }

        public IndirectMaterialIssueNote()
        {
            // The setter moves the change handler onto each collection it is given.
            this.IndirectMaterialIssueNoteLines = new TrackableCollection<IndirectMaterialIssueNoteLine>();
        }

        private void IndirectMaterialIssueNoteLines_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Only lines whose Id is still 0 are recorded. For example, adding a new line
                    // with Id 0 records an addition, while re-adding a line with Id 7 records
                    // nothing.
                    e.NewItems.OfType<IndirectMaterialIssueNoteLine>().Where(x => x.Id == default(int)).ToList().ForEach(x =>
                    {
                        EntityHandler.RecordAdditionToCollectionProperties("IndirectMaterialIssueNoteLines", x);
                    });
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:

                    // Removals are recorded whatever the line's Id, unlike additions.
                    e.OldItems.OfType<IndirectMaterialIssueNoteLine>().ToList().ForEach(x =>
                    {
                        EntityHandler.RecordRemovalFromCollectionProperties("IndirectMaterialIssueNoteLines", x);
                    });

                    break;
                // Replace, Move and Reset changes are not recorded.
                default:
                    break;
            }
        }

      

    }
}
