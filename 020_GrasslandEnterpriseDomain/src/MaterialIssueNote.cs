/*
 * Defines the issue-note document, whose class attributes give it a display name, a short name, a
 * colour and the formats for its document id and revision. Its lines live in a tracked collection.
 * The setter unhooks the change handler from the previous collection and hooks it to the new one.
 * The handler reports new lines whose Id is still zero, and every removed line, to EntityHandler
 * under "MaterialIssueNoteLines". The other properties are plain fields whose setters pass old and
 * new values to NotificationAmender.
 */
using System;
using System.Linq;

using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
	[System.ComponentModel.DisplayName("Material Issue")]
	[UIPresentation(Color = "Maroon", ShortName = "MIN")]
	[Document(Name = "Material Issue Note",
        DocumentTypeName = "MaterialIssueNote",
        DocumentIdFormat = "MIN {0:D5}",
        RevisionFormat = "-{0:D2}")]
	[AutoDataContract, AutoNotifyPropertyChanged]
	public class MaterialIssueNote : GrasslandDocumentable
	{
		private Grassland.Domain.TrackableCollection<Grassland.Enterprise.Domain.MaterialIssueNoteLine> _MaterialIssueNoteLines;
		
		
		private System.Int32 _WorkOrderId;
		private Grassland.Enterprise.Domain.WorkOrder _WorkOrder;
		private System.String _WOID;
		private Grassland.Enterprise.Domain.MaterialIssueNoteStatus _Status;
		/// <summary>
		/// Unlike WorkOrderId, the store id is nullable, so a note can have no store; the id and
		/// the Store reference are set independently.
		/// </summary>
		private System.Nullable<System.Int32> _StoreId;
		private Grassland.Enterprise.Domain.Store _Store;
		
		
		public MaterialIssueNote()
		{
            MaterialIssueNoteLines = new TrackableCollection<MaterialIssueNoteLine>();
            // The setter moves the change handler onto each collection it is given.
		}

        /// <summary>
        /// Replace, Move and Reset actions are ignored, so a line swapped in by index is recorded
        /// neither as added nor as removed. On Add, a line that already holds a nonzero Id is not
        /// recorded; on Remove, every line is recorded whatever its Id.
        /// </summary>
        void MaterialIssueNoteLines_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    e.NewItems.OfType<MaterialIssueNoteLine>().Where(x => x.Id == 0).ToList().ForEach(x =>
                    {
                        EntityHandler.RecordAdditionToCollectionProperties("MaterialIssueNoteLines", x);
                    });
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    e.OldItems.OfType<MaterialIssueNoteLine>().ToList().ForEach(x =>
                    {
                        EntityHandler.RecordRemovalFromCollectionProperties("MaterialIssueNoteLines", x);
                    });
                    break;
            }
        }
        
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public Grassland.Domain.TrackableCollection<Grassland.Enterprise.Domain.MaterialIssueNoteLine> MaterialIssueNoteLines
		{
			get
			{
				return _MaterialIssueNoteLines;
			}
			set
			{
				var oldValue = this.MaterialIssueNoteLines;
				if (oldValue != null)
					oldValue.CollectionChanged -= MaterialIssueNoteLines_CollectionChanged;
				if (value != null)
				{
					// Removing before adding keeps the handler attached at most once even if value
					// already carries it; removing an absent handler does nothing.
					value.CollectionChanged -= MaterialIssueNoteLines_CollectionChanged;
					value.CollectionChanged += MaterialIssueNoteLines_CollectionChanged;
				}
				_MaterialIssueNoteLines = value;
				NotificationAmender<MaterialIssueNote>.OnPropertyChanged(this, "MaterialIssueNoteLines", oldValue, value, this.MaterialIssueNoteLines);
			}
		}
		
		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.Int32 WorkOrderId
		{
			get
			{
				return _WorkOrderId;
			}
			set
			{
				var oldValue = this.WorkOrderId;
				_WorkOrderId = value;
				NotificationAmender<MaterialIssueNote>.OnPropertyChanged(this, "WorkOrderId", oldValue, value, this.WorkOrderId);
			}
		}

		
		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public Grassland.Enterprise.Domain.WorkOrder WorkOrder
		{
			get
			{
				return _WorkOrder;
			}
			set
			{
				var oldValue = this.WorkOrder;
				_WorkOrder = value;
				NotificationAmender<MaterialIssueNote>.OnPropertyChanged(this, "WorkOrder", oldValue, value, this.WorkOrder);
			}
		}

		
		/// <summary>
		/// WOID is stored as given and is not filled from WorkOrder in this class.
		/// </summary>
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.String WOID
		{
			get
			{
				return _WOID;
			}
			set
			{
				var oldValue = this.WOID;
				_WOID = value;
				NotificationAmender<MaterialIssueNote>.OnPropertyChanged(this, "WOID", oldValue, value, this.WOID);
			}
		}

		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public Grassland.Enterprise.Domain.MaterialIssueNoteStatus Status
		{
			get
			{
				return _Status;
			}
			set
			{
				var oldValue = this.Status;
				_Status = value;
				NotificationAmender<MaterialIssueNote>.OnPropertyChanged(this, "Status", oldValue, value, this.Status);
			}
		}

		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.Nullable<System.Int32> StoreId
		{
			get
			{
				return _StoreId;
			}
			set
			{
				var oldValue = this.StoreId;
				_StoreId = value;
				NotificationAmender<MaterialIssueNote>.OnPropertyChanged(this, "StoreId", oldValue, value, this.StoreId);
			}
		}

		
		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public Grassland.Enterprise.Domain.Store Store
		{
			get
			{
				return _Store;
			}
			set
			{
				var oldValue = this.Store;
				_Store = value;
				NotificationAmender<MaterialIssueNote>.OnPropertyChanged(this, "Store", oldValue, value, this.Store);
			}
		}
	}
}
