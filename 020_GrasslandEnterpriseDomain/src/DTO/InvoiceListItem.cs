/*
 * Describes an invoice for list display, with its header figures and a list of detail rows. The
 * invoice is serialized through an explicit data contract, while the detail type is marked
 * Serializable instead.
 */
namespace Grassland.Enterprise.Domain.DTO
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;
	using Grassland.Foundation;

	[DataContract]
	public class InvoiceListItem : GrasslandEntity, IId
	{
		/// <summary>
		/// Details starts as an empty list, so HasDetails returns false on a fresh item instead of
		/// failing on a null list.
		/// </summary>
		public InvoiceListItem()
		{
			Details = new List<InvoiceListItemDetail>();
		}

		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public DateTime Date { get; set; }

		[DataMember]
		public InvoiceStatus Status { get; set; }

		[DataMember]
		public string DocumentId { get; set; }

		[DataMember]
		public int Serial { get; set; }

		[DataMember]
		public decimal Total { get; set; }

		[DataMember]
		public string Branch { get; set; }

		[DataMember]
		public int? BranchId { get; set; }

		[DataMember]
		public string CustomerName { get; set; }

		[DataMember]
		public int? CustomerId { get; set; }

		[DataMember]
		public DateTime UpdatedDate { get; set; }

		[DataMember]
		public decimal Balance { get; set; }

		[DataMember]
		public decimal? ForeignBalance { get; set; }

		[DataMember]
		public int ForeignCurrencyId { get; set; }

		[DataMember]
		public decimal Amount { get; set; }

		[DataMember]
		public List<InvoiceListItemDetail> Details { get; set; }

		[DataMember]
		public string DocumentType { get; set; }

		/// <summary>
		/// It has no DataMember, so it is not sent with the contract and is computed from Details
		/// on every read; two detail rows, for example, give true.
		/// </summary>
		public bool HasDetails { get { return Details.Any(); } }
	}

	[Serializable]
	public class InvoiceListItemDetail
	{
		public DateTime Date { get; set; }

		public string Status { get; set; }

		public string DetailDocumentType { get; set; }

		public string DetailDocumentId { get; set; }

		public int Id { get; set; }

		public decimal? Total { get; set; }
	}
}
