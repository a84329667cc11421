/*
 * Represents one line of an issue note: item code, name, unit, quantities, the owning note, and
 * nullable links to a work-order line and a raw-material product. Each setter stores the value and
 * then calls NotificationAmender with the old value, the new value and the property reread. There
 * is no equality check, so assigning an unchanged value still goes through it. Id fields and their
 * object references are held apart: setting WorkOrderLineId, MaterialIssueNoteId or RawMaterialId
 * leaves the matching object untouched, and the reverse. RawMaterialName is the one computed
 * member and reads the current RawMaterial.
 */
using System;
using System.Linq;

using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
	[AutoDataContract, AutoNotifyPropertyChanged]
	public class MaterialIssueNoteLine : GrasslandStandardEntity
	{
		/// <summary>
		/// No and Order are separate nullable integers; nothing here numbers or sorts lines from
		/// them.
		/// </summary>
		private System.Nullable<System.Int32> _No;
		private System.Nullable<System.Int32> _Order;
		/// <summary>
		/// ItemCode, Name and Unit are copies held on the line itself and are not read from
		/// RawMaterial, so they keep their values when RawMaterial changes.
		/// </summary>
		private System.String _ItemCode;
		private System.String _Name;
		private System.String _Unit;
		/// <summary>
		/// The three quantities are independent nullable doubles, and QuantityBalance is not
		/// derived from QuantityRequired and Quantity here. With 10 required and 4 issued, the
		/// balance stays whatever was last assigned, or null if it was never set.
		/// </summary>
		private System.Nullable<System.Double> _Quantity;
		private System.Nullable<System.Int32> _WorkOrderLineId;
		private Grassland.Enterprise.Domain.WorkOrderLine _WorkOrderLine;
		/// <summary>
		/// MaterialIssueNoteId is a plain int, so a line always has a value (0 until assigned),
		/// while the other link ids may be null.
		/// </summary>
		private System.Int32 _MaterialIssueNoteId;
		private Grassland.Enterprise.Domain.MaterialIssueNote _MaterialIssueNote;
		private System.Nullable<System.Double> _QuantityRequired;
		private System.Nullable<System.Double> _QuantityBalance;
		private System.Nullable<System.Int32> _RawMaterialId;
		private Grassland.Enterprise.Domain.Product _RawMaterial;

		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.Nullable<System.Int32> No
		{
			get
			{
				return _No;
			}
			set
			{
				var oldValue = this.No;
				_No = value;
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "No", oldValue, value, this.No);
			}
		}

		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.Nullable<System.Int32> Order
		{
			get
			{
				return _Order;
			}
			set
			{
				var oldValue = this.Order;
				_Order = value;
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "Order", oldValue, value, this.Order);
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
				var oldValue = this.ItemCode;
				_ItemCode = value;
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "ItemCode", oldValue, value, this.ItemCode);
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
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "Name", oldValue, value, this.Name);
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
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "Unit", oldValue, value, this.Unit);
			}
		}

		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.Nullable<System.Double> Quantity
		{
			get
			{
				return _Quantity;
			}
			set
			{
				var oldValue = this.Quantity;
				_Quantity = value;
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "Quantity", oldValue, value, this.Quantity);
			}
		}

		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.Nullable<System.Int32> WorkOrderLineId
		{
			get
			{
				return _WorkOrderLineId;
			}
			set
			{
				var oldValue = this.WorkOrderLineId;
				_WorkOrderLineId = value;
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "WorkOrderLineId", oldValue, value, this.WorkOrderLineId);
			}
		}

		
		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public Grassland.Enterprise.Domain.WorkOrderLine WorkOrderLine
		{
			get
			{
				return _WorkOrderLine;
			}
			set
			{
				var oldValue = this.WorkOrderLine;
				_WorkOrderLine = value;
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "WorkOrderLine", oldValue, value, this.WorkOrderLine);
			}
		}

		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.Int32 MaterialIssueNoteId
		{
			get
			{
				return _MaterialIssueNoteId;
			}
			set
			{
				var oldValue = this.MaterialIssueNoteId;
				_MaterialIssueNoteId = value;
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "MaterialIssueNoteId", oldValue, value, this.MaterialIssueNoteId);
			}
		}

		
		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public Grassland.Enterprise.Domain.MaterialIssueNote MaterialIssueNote
		{
			get
			{
				return _MaterialIssueNote;
			}
			// Setting this reference does not add the line to the note's MaterialIssueNoteLines
			// collection, so the note's change handler is not run by it.
			set
			{
				var oldValue = this.MaterialIssueNote;
				_MaterialIssueNote = value;
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "MaterialIssueNote", oldValue, value, this.MaterialIssueNote);
			}
		}

		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.Nullable<System.Double> QuantityRequired
		{
			get
			{
				return _QuantityRequired;
			}
			set
			{
				var oldValue = this.QuantityRequired;
				_QuantityRequired = value;
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "QuantityRequired", oldValue, value, this.QuantityRequired);
			}
		}

		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.Nullable<System.Double> QuantityBalance
		{
			get
			{
				return _QuantityBalance;
			}
			set
			{
				var oldValue = this.QuantityBalance;
				_QuantityBalance = value;
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "QuantityBalance", oldValue, value, this.QuantityBalance);
			}
		}

		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public System.Nullable<System.Int32> RawMaterialId
		{
			get
			{
				return _RawMaterialId;
			}
			set
			{
				var oldValue = this.RawMaterialId;
				_RawMaterialId = value;
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "RawMaterialId", oldValue, value, this.RawMaterialId);
			}
		}

		
		
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public Grassland.Enterprise.Domain.Product RawMaterial
		{
			get
			{
				return _RawMaterial;
			}
			set
			{
				var oldValue = this.RawMaterial;
				_RawMaterial = value;
				NotificationAmender<MaterialIssueNoteLine>.OnPropertyChanged(this, "RawMaterial", oldValue, value, this.RawMaterial);
			}
		}
		
		/// <summary>
		/// Returns an empty string rather than null when no raw material is set, and otherwise the
		/// product's Name. As a getter over RawMaterial, it has no field and no DataMember
		/// attribute, so it holds no state of its own.
		/// </summary>
		public string RawMaterialName { get { return RawMaterial != null ? RawMaterial.Name : string.Empty; } }
	}
}
