/*
 * Holds a material record whose property setters each store the new value and then pass the old
 * and new values to NotificationAmender. The substitutions collection is watched: additions of
 * items whose Id is still zero, and all removals, are reported to EntityHandler under the name
 * "Substitutions". The handler follows whichever collection the property currently holds.
 */
using System;
using System.Linq;

using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
	[AutoDataContract, AutoNotifyPropertyChanged]
	public class Material : GrasslandAuditable
	{
		private System.String _ItemCode;
		private System.String _Name;
		private System.String _Unit;
		private System.Int32 _ProductId;
		private Grassland.Enterprise.Domain.Product _Product;
		private Grassland.Domain.TrackableCollection<Grassland.Enterprise.Domain.MaterialSubstitution> _Substitutions;
		
		/// <summary>
		/// Assigning through the property rather than the field also sends a change notification
		/// with a null old value.
		/// </summary>
		public Material()
		{
            // The setter moves the change handler onto each collection it is given.
            Substitutions = new TrackableCollection<MaterialSubstitution>();
		}

        /// <summary>
        /// Only Add and Remove are handled; Replace, Move and Reset pass without any record. For
        /// example, adding items with Ids 0, 0 and 7 in one event records two additions, while
        /// removing all three records three removals. ToList is needed because ForEach belongs to
        /// List, and OfType drops entries that are not MaterialSubstitution, nulls included.
        /// </summary>
        void Substitutions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    e.NewItems.OfType<MaterialSubstitution>().Where(x => x.Id == 0).ToList().ForEach(x =>
                    {
                        EntityHandler.RecordAdditionToCollectionProperties("Substitutions", x);
                    });
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    e.OldItems.OfType<MaterialSubstitution>().ToList().ForEach(x =>
                    {
                        EntityHandler.RecordRemovalFromCollectionProperties("Substitutions", x);
                    });
                    break;
            }
        }
		
		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.String ItemCode
		{
			get
			{
				return _ItemCode;
			}
			set
			{
				// There is no equality check, so assigning an unchanged value still calls
				// OnPropertyChanged. The old value is read before the field changes, and the last
				// argument rereads the property afterwards.
				var oldValue = this.ItemCode;
				_ItemCode = value;
				NotificationAmender<Material>.OnPropertyChanged(this, "ItemCode", oldValue, value, this.ItemCode);
			}
		}

		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.String Name
		{
			get
			{
				return _Name;
			}
			set
			{
				var oldValue = this.Name;
				_Name = value;
				NotificationAmender<Material>.OnPropertyChanged(this, "Name", oldValue, value, this.Name);
			}
		}

		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.String Unit
		{
			get
			{
				return _Unit;
			}
			set
			{
				var oldValue = this.Unit;
				_Unit = value;
				NotificationAmender<Material>.OnPropertyChanged(this, "Unit", oldValue, value, this.Unit);
			}
		}

		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.Int32 ProductId
		{
			get
			{
				return _ProductId;
			}
			set
			{
				var oldValue = this.ProductId;
				_ProductId = value;
				NotificationAmender<Material>.OnPropertyChanged(this, "ProductId", oldValue, value, this.ProductId);
			}
		}

		
		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public Grassland.Enterprise.Domain.Product Product
		{
			get
			{
				return _Product;
			}
			set
			{
				var oldValue = this.Product;
				_Product = value;
				NotificationAmender<Material>.OnPropertyChanged(this, "Product", oldValue, value, this.Product);
			}
		}


		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public Grassland.Domain.TrackableCollection<Grassland.Enterprise.Domain.MaterialSubstitution> Substitutions
		{
			get
			{
				return _Substitutions;
			}
			set
			{
				var oldValue = this.Substitutions;
				// Unhooking the old collection stops its later edits from being recorded against
				// this material; a null on either side is skipped.
				if (oldValue != null)
					oldValue.CollectionChanged -= Substitutions_CollectionChanged;
				if (value != null)
					value.CollectionChanged += Substitutions_CollectionChanged;
				_Substitutions = value;
				NotificationAmender<Material>.OnPropertyChanged(this, "Substitutions", oldValue, value, this.Substitutions);
			}
		}
	}
}
