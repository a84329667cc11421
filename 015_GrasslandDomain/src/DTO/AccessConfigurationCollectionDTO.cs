/*
 * Wraps a list of access configuration entries in one serializable object that raises
 * property-change notifications. The setter reads the previous reference, stores the new list,
 * then passes old and new values to NotificationAmender. NotificationAmender calls back through
 * the explicit INotifyPropertyChangedAmendment members, and NotifyPropertyChanged invokes the
 * handlers attached to the explicitly implemented PropertyChanged event.
 */
using System.Collections.Generic;
using Grassland.Declarative;
using System.Runtime.Serialization;
using Grassland.Foundation;
using System.ComponentModel;

namespace Grassland.Domain.DTO
{
	[AutoNotifyPropertyChanged]
	[AutoDataContract]
	[DataContract]
	public class AccessConfigurationCollectionDTO: GrasslandEntity, INotifyPropertyChanged, INotifyPropertyChangedAmendment
	{
		List<AccessConfigurationDTO> accessConfigurationDTOs;
		[DataMember]
		public List<AccessConfigurationDTO> AccessConfigurationDTOs
		{
			get
            {
				return accessConfigurationDTOs;
            }
			set
            {
				var oldValue = AccessConfigurationDTOs;
				accessConfigurationDTOs = value;
				NotificationAmender<AccessConfigurationCollectionDTO>.OnPropertyChanged(this, "AccessConfigurationDTOs", oldValue, value, AccessConfigurationDTOs);
            }
		}

		/// <summary>
		/// Stays null until a handler subscribes, which is why NotifyPropertyChanged uses a
		/// null-conditional invoke; raising with no listeners does nothing.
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
