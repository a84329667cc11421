/*
 * Defines a serializable document entity that ties a work order, an optional store and a status to
 * a collection of return lines. The lines property setter moves a collection-changed handler from
 * the old collection to the new one. That handler reports newly added lines that have no Id, and
 * every removed line, to EntityHandler under the name MaterialReturnNoteLines.
 */
using System;
using System.ComponentModel;
using System.Linq;

using System.Runtime.Serialization;

using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
  /// <summary>
  /// The format strings pad with D5 and D2, so a value of 42 gives "MRN 00042" and a revision of 3
  /// gives "-03".
  /// </summary>
  [Document(Name = "Material Return Note", DocumentTypeName = "MaterialReturnNote", DocumentIdFormat = "MRN {0:D5}", RevisionFormat = "-{0:D2}")]
  [UIPresentation(ShortName = "MRN", Color = "OliveDrab")]
  [DisplayName("Material Return")]
  [AutoNotifyPropertyChanged]
  [AutoDataContract]
  [DataContract]
  public class MaterialReturnNote : GrasslandDocumentable
  {
    public MaterialReturnNote()
    {
      // The setter attaches the handler, so lines added later are recorded; replacing this
      // collection through the setter moves that subscription to the new collection.
      MaterialReturnNoteLines = new TrackableCollection<MaterialReturnNoteLine>();
    }

    private void MaterialReturnNoteLines_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // Replace, Move and Reset actions match no case, so they record nothing.
      switch (e.Action)
      {
        case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
          // Lines whose Id is non-zero are skipped, so re-adding a line that already has an Id is
          // not recorded as an addition.
          e.NewItems.OfType<MaterialReturnNoteLine>().Where(x => x.Id == 0).ToList().ForEach(x => this.EntityHandler.RecordAdditionToCollectionProperties("MaterialReturnNoteLines", x));
          break;
        case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
          // Removals are recorded whatever the line's Id is.
          e.OldItems.OfType<MaterialReturnNoteLine>().ToList().ForEach(x => this.EntityHandler.RecordRemovalFromCollectionProperties("MaterialReturnNoteLines", x));
          break;
      }
    }

    private TrackableCollection<MaterialReturnNoteLine> materialReturnNoteLines;
    [DataMember]
    public TrackableCollection<MaterialReturnNoteLine> MaterialReturnNoteLines
    {
      get { return materialReturnNoteLines; }
      set
      {
        // Unsubscribing first stops a detached collection from still recording changes against
        // this note.
        if (materialReturnNoteLines != null) materialReturnNoteLines.CollectionChanged -= MaterialReturnNoteLines_CollectionChanged;
        materialReturnNoteLines = value;
        if (value != null) value.CollectionChanged += MaterialReturnNoteLines_CollectionChanged;
      }
    }

    [DataMember]
    public int WorkOrderId { get; set; }

    [DataMember]
    public WorkOrder WorkOrder { get; set; }

    [DataMember]
    public string WOID { get; set; }

    [DataMember]
    public MaterialReturnNoteStatus Status { get; set; }

    [DataMember]
    public int? StoreId { get; set; }

    [DataMember]
    public Store Store { get; set; }
  }
}
