/*
 * Describes a link to another item by name, type name, item identifier, numeric linked id and
 * entity type, in a serializable and bindable form. Every setter reads the old value through its
 * getter, stores the new one and passes both to NotificationAmender. NotificationAmender calls
 * back into the explicit amendment members, which route either to NotifyHelper.RaiseEvent or to
 * the handlers attached to the explicitly implemented PropertyChanged event.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Grassland.Domain
{
	[DataContract]
	[AutoDataContract]
	[AutoNotifyPropertyChanged]
	public class EntityLink : IEntityLink, INotifyPropertyChanged, INotifyPropertyChangedAmendment
	{
		string name;
		[DataMember]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				var oldValue = Name;
				name = value;
				NotificationAmender<EntityLink>.OnPropertyChanged(this, "Name", oldValue, value, Name);
			}
		}

		string typeName;
		[DataMember]
		public string TypeName
		{
			get
			{
				return typeName;
			}
			set
			{
				var oldValue = TypeName;
				typeName = value;
				NotificationAmender<EntityLink>.OnPropertyChanged(this, "TypeName", oldValue, value, TypeName);
			}
		}

		string itemIdentifier;
		[DataMember]
		public string ItemIdentifier
		{
			get
			{
				return itemIdentifier;
			}
			set
			{
				var oldValue = ItemIdentifier;
				itemIdentifier = value;
				NotificationAmender<EntityLink>.OnPropertyChanged(this, "ItemIdentifier", oldValue, value, ItemIdentifier);
			}
		}

		/// <summary>
		/// Defaults to 0 when never set, so this class alone cannot tell a zero id from an unset
		/// link.
		/// </summary>
		int linkedId;
		[DataMember]
		public int LinkedId
		{
			get
			{
				return linkedId;
			}
			set
			{
				var oldValue = LinkedId;
				linkedId = value;
				NotificationAmender<EntityLink>.OnPropertyChanged(this, "LinkedId", oldValue, value, LinkedId);
			}
		}

		string entityType;
		[DataMember]
		public string EntityType
		{
			get
			{
				return entityType;
			}
			set
			{
				var oldValue = EntityType;
				entityType = value;
				NotificationAmender<EntityLink>.OnPropertyChanged(this, "EntityType", oldValue, value, EntityType);
			}
		}

		/// <summary>
		/// Holds the subscribed handlers. Because the event is implemented explicitly, subscribing
		/// works only through an INotifyPropertyChanged reference.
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
