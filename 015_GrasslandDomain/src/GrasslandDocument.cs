/*
 * Holds a record's document header: date, document id, revision, serial, remark, an UpdateRevision
 * flag and the document type name. Each setter reads the old value through the getter, stores the
 * new value and passes both to NotificationAmender. NotificationAmender reports the change back
 * through the explicit INotifyPropertyChangedAmendment members. OnPropertyChanged goes through
 * NotifyHelper.RaiseEvent, while NotifyPropertyChanged invokes the handlers attached to the
 * explicitly implemented PropertyChanged event.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Grassland.Domain
{
    [DataContract]
    [AutoNotifyPropertyChanged]
    [AutoDataContract]
    public class GrasslandDocument : IDocument, INotifyPropertyChanged, INotifyPropertyChangedAmendment
	{
        /// <summary>
        /// Date defaults to today at midnight. This assignment already runs through the notifying
        /// setter, though no handler can be attached yet.
        /// </summary>
        public GrasslandDocument()
        {
            Date = DateTime.Today;
        }

		DateTime date;
        [DataMember]
		public DateTime Date
		{
			get
			{
				return date;
			}
			set
			{
				var oldValue = Date;
				date = value;
				NotificationAmender<GrasslandDocument>.OnPropertyChanged(this, "Date", oldValue, value, Date);
			}
		}

		string documentId;
        [DataMember]
        public string DocumentId
		{
			get
			{
				return documentId;
			}
			set
			{
				var oldValue = DocumentId;
				documentId = value;
				NotificationAmender<GrasslandDocument>.OnPropertyChanged(this, "DocumentId", oldValue, value, DocumentId);
			}
		}

        /// <summary>
        /// Revision and Serial start at 0. Nothing in this class increments them, and
        /// UpdateRevision only stores a flag.
        /// </summary>
        int revision;
        [DataMember]
        public int Revision
        {
            get
            {
                return revision;
            }
            set
            {
                var oldValue = Revision;
                revision = value;
                NotificationAmender<GrasslandDocument>.OnPropertyChanged(this, "Revision", oldValue, value, Revision);
            }
        }

        int serial;
        [DataMember]
        public int Serial
		{
			get
			{
				return serial;
			}
			set
			{
				var oldValue = Serial;
				serial = value;
				NotificationAmender<GrasslandDocument>.OnPropertyChanged(this, "Serial", oldValue, value, Serial);
			}
		}

		string remark;
		[DataMember]
		[DataType(DataType.MultilineText)]
		public string Remark
		{
			get
			{
				return remark;
			}
			set
			{
				var oldValue = Remark;
				remark = value;
				NotificationAmender<GrasslandDocument>.OnPropertyChanged(this, "Remark", oldValue, value, Remark);
            }
        }

		bool updateRevision;
        [DataMember]
		public bool UpdateRevision
		{
			get
			{
				return updateRevision;
			}
			set
			{
				var oldValue = UpdateRevision;
				updateRevision = value;
				NotificationAmender<GrasslandDocument>.OnPropertyChanged(this, "UpdateRevision", oldValue, value, UpdateRevision);
			}
		}

		string documentTypeName;
        [DataMember]
        public string DocumentTypeName
		{
			get
			{
				return documentTypeName;
			}
			set
			{
				var oldValue = DocumentTypeName;
				documentTypeName = value;
				NotificationAmender<GrasslandDocument>.OnPropertyChanged(this, "DocumentTypeName", oldValue, value, DocumentTypeName);
			}
		}

		/// <summary>
		/// Null until the first subscription, so NotifyPropertyChanged uses a null-conditional
		/// invoke and raising with no listeners does nothing.
		/// </summary>
		PropertyChangedEventHandler propertyChanged;

		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			add
			{
				propertyChanged += value;
			}
			remove
			{
				propertyChanged -= value;
			}
		}

		void INotifyPropertyChangedAmendment.OnPropertyChanged(string propertyName)
		{
			NotifyHelper.RaiseEvent(this, propertyName);
		}

		void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
		{
			propertyChanged?.Invoke(this, args);
		}
	}
}
