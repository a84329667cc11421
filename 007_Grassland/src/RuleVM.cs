/*
 * Holds one node of a tree of permission rules, where only leaf nodes keep an Allow value.
 * SetAllow on any node pushes that value down to every leaf beneath it, and Allow raises change
 * notification through the RaiseChanged attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Grassland.Declarative;
using Grassland.Foundation;
using Microsoft.Practices.Prism.ViewModel;

namespace Grassland
{
	[QuickPropertyChanged]
	public class RuleVM : NotificationObject, INotifyPropertyChangedAmendment
	{
		public string Name { get; set; }

		public string Path { get; set; }

		public void SetAllow(bool? allow)
		{
			// A node with no children counts as a rule, so the recursion stops only at leaves and
			// inner nodes never store Allow themselves.
			if (!IsRule)
			{
				Children.ForEach(x => { x.SetAllow(allow); });
			}
			else
			{
				Allow = allow;
			}
		}

		[RaiseChanged]
		public bool? Allow
		{
			get;
			set;
		}

		/// <summary>
		/// A null Children list is also treated as a leaf, so SetAllow never walks a null list.
		/// </summary>
		public bool IsRule => Children == null || Children.Count == 0;

		/// <summary>
		/// Children Rules.
		/// </summary>
		public List<RuleVM> Children { get; set; }

		/// <summary>
		/// Belong to these Permission Access.
		/// </summary>
		public Type[] PermissionAccessTypes { get; set; }

		/// <summary>
		/// The operation this rule is belong to.
		/// </summary>
		public AccessPermission[] AccessPermissions { get; set; }

		public RuleVM()
		{
			Children = new List<RuleVM>();
		}

		public virtual void OnPropertyChanged(string propertyName)
		{
			RaisePropertyChanged(propertyName);
		}

		void INotifyPropertyChangedAmendment.NotifyPropertyChanged(PropertyChangedEventArgs args)
		{
			NotifyHelper.RaiseArgEvent(this, args);
		}
	}
}
