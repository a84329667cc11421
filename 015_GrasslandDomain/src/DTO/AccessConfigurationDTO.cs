/*
 * Holds the permission flags for one type, named by TypeFullName: View, List, Create, Update and
 * Delete, plus a three-state FullRestrict summary. Each flag setter reports its change through
 * NotificationAmender's quick path, and the RaiseChanged attribute on every flag names
 * FullRestrict as a dependent property. Setting FullRestrict to true or false writes that value to
 * all five flags, so one assignment turns a whole row on or off.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Grassland.Declarative;
using System.Runtime.Serialization;

namespace Grassland.Domain.DTO
{
	[AutoNotifyPropertyChanged]
	[AutoDataContract]
	[DataContract]
	public class AccessConfigurationDTO: GrasslandStandardEntity, INotifyPropertyChangedAmendment
	{
		string typeFullName;
		[DataMember]
		public string TypeFullName
		{
			get
			{
				return typeFullName;
			}
			set
			{
				var oldValue = TypeFullName;
				typeFullName = value;
				NotificationAmender<AccessConfigurationDTO>.OnPropertyChanged(this, "TypeFullName", oldValue, value, TypeFullName);
			}
		}

		bool view;
		[RaiseChanged(nameof(FullRestrict))]
		[DataMember]
		public bool View
		{
			get
			{
				return view;
			}
			set
			{
				var oldValue = View;
				view = value;
				NotificationAmender<AccessConfigurationDTO>.OnQuickPropertyChanged(this, "View", oldValue, value, View);
			}
		}

		bool list;
		[RaiseChanged(nameof(FullRestrict))]
		[DataMember]
		public bool List
		{
			get
			{
				return list;
			}
			set
			{
				var oldValue = List;
				list = value;
				NotificationAmender<AccessConfigurationDTO>.OnQuickPropertyChanged(this, "List", oldValue, value, List);
			}
		}

		bool create;
		[RaiseChanged(nameof(FullRestrict))]
		[DataMember]
		public bool Create
		{
			get
			{
				return create;
			}
			set
			{
				var oldValue = Create;
				create = value;
				NotificationAmender<AccessConfigurationDTO>.OnQuickPropertyChanged(this, "Create", oldValue, value, Create);
			}
		}

		bool update;
		[RaiseChanged(nameof(FullRestrict))]
		[DataMember]
		public bool Update
		{
			get
			{
				return update;
			}
			set
			{
				var oldValue = Update;
				update = value;
				NotificationAmender<AccessConfigurationDTO>.OnQuickPropertyChanged(this, "Update", oldValue, value, Update);
			}
		}

		bool delete;
		[RaiseChanged(nameof(FullRestrict))]
		[DataMember]
		public bool Delete
		{
			get
			{
				return delete;
			}
			set
			{
				var oldValue = Delete;
				delete = value;
				NotificationAmender<AccessConfigurationDTO>.OnQuickPropertyChanged(this, "Delete", oldValue, value, Delete);
			}
		}

		/// <summary>
		/// Computed, never stored: true only when all five flags are set, false only when none are,
		/// null for any mix. For example, View and List true with the rest false gives null.
		/// </summary>
		[DataMember]
		public bool? FullRestrict
		{
			get
			{
				if (View && Create && List && Update && Delete) return true;
				if (!View && !Create && !List && !Update && !Delete) return false;
				return null;
			}
			set
			{
				var oldValue = FullRestrict;
				// A null value cannot be spread over the flags, so they stay as they are. The
				// notifications below are still raised.
				if (value != null)
				{
					View = value.Value;
					List = value.Value;
					Create = value.Value;
					Update = value.Value;
					Delete = value.Value;
				}
				// Raised directly and then again through NotificationAmender, even when a null
				// value changed nothing.
				this.OnPropertyChanged("FullRestrict");
				NotificationAmender<AccessConfigurationDTO>.OnPropertyChanged(this, "FullRestrict", oldValue, value, FullRestrict);
			}
		}

		/// <summary>
		/// Returns null when TypeFullName was never set.
		/// </summary>
		public override string ToString()
		{
			return TypeFullName;
		}

		/// <summary>
		/// Passes the args on to NotifyHelper.RaiseArgEvent rather than invoking a local handler
		/// field.
		/// </summary>
		void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
		{
			NotifyHelper.RaiseArgEvent(this, args);
		}
	}
}
