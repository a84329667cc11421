/*
 * Describes a quantity of one product held at an optional store, with cost, price, state, status,
 * a link, its transactions and serial numbers. The constructor fills the link and both collections
 * so a new instance starts with empty, non-null members. SerialNumbers flattens the serial list
 * into one display string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Grassland.Domain;
using Grassland.Declarative;

namespace Grassland.Enterprise.Domain
{
	[DataContract]
	[AutoDataContract]
	[AutoNotifyPropertyChanged]
	public partial class Stock : GrasslandAuditable
	{
		/// <summary>
		/// Creates the link and collections up front, so callers can add transactions or serials
		/// right away. The setters can still assign null later.
		/// </summary>
		public Stock():base()
		{
			Link = new EntityLink();
			StockTransactions = new TrackableCollection<StockTransaction>();
			Serials = new List<StockSerial>();
		}

		# region Spec Properties

		[DataMember]
		public int ProductId
		{
			get;
			set;
		}

		[DataMember]
		public virtual Product Product
		{
			get;
			set;
		}

		[DataMember]
		public string Unit
		{
			get;
			set;
		}

		[DataMember]
		public decimal? UnitCost
		{
			get;
			set;
		}

		[DataMember]
		public decimal? UnitPrice
		{
			get;
			set;
		}

		/// <summary>
		/// Non-nullable, so a new Stock starts at a quantity of 0.
		/// </summary>
		[DataMember]
		public double Quantity
		{
			get;
			set;
		}

		[DataMember]
		public int? StoreId
		{
			get;
			set;
		}

		[DataMember]
		public virtual Store Store
		{
			get;
			set;
		}

		[DataMember]
		public int? StockStateId
		{
			get;
			set;
		}

		[DataMember]
		public StockState StockState
		{
			get;
			set;
		}

		[DataMember]
		public EntityLink Link
		{
			get;
			set;
		}

		[DataMember]
		public TrackableCollection<StockTransaction> StockTransactions
		{
			get;
			set;
		}

		[DataMember]
		public StockStatus Status
		{
			get;
			set;
		}

		[DataMember]
		public int? StockTransferLineId
		{
			get;
			set;
		}

		[DataMember]
		public virtual List<StockSerial> Serials
		{
			get;
			set;
		}

		#endregion

		#region Projected Properties

		/// <summary>
		/// Joins each serial in list order, for example "A1, B2". An empty list gives "", and a
		/// null list also yields String.Empty.
		/// </summary>
		public string SerialNumbers
		{
			get
			{
				if (this.Serials != null)
				{
					return String.Join(", ", (from p in this.Serials
											  select p.Serial).ToArray());
				}

				return String.Empty;
			}
		}

		#endregion
	}

	public class StockAdjustment
	{
		public StockAdjustment()
		{

		}
	}
}
