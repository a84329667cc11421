/*
 * Builds a tax report from sales bills, cash bills, invoices, credit notes and purchase orders,
 * read through injected collection services. Each read is filtered by a condition and by a status
 * exclusion. For every document with a summary, the summary totals are multiplied by the
 * document's currency rate, then the lines are grouped by tax code and name and summed into report
 * items. Sales-side groups are typed Collected and purchase order groups Paid, with credit note
 * totals negated. GetCollection and Query run the same pipeline, Query also wraps the result in a
 * result set, and the single-item and write operations throw.
 */
namespace ObsaLin.Services
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using ObsaLin.Common;
	using Grassland.Enterprise.Domain;
	using Grassland.Enterprise.Domain.DTO;
	using Grassland.Foundation;
	using Grassland.Foundation.DTO;

	/// <summary>
	/// Implements the read, collection and delete service contracts, but only the two collection
	/// reads produce data.
	/// </summary>
	public class TaxChargeReportItemService : IServiceBase<TaxChargeReportItem>,ICollectionService<TaxChargeReportItem>,IDeleteService<TaxChargeReportItem>
	{
		public TaxChargeReportItemService() { }

		/// <summary>
		/// The five collection properties are assigned from outside; GetCollection and Query
		/// dereference them without null checks, so each must be set before either is called.
		/// </summary>
		[Dependency]
		public ICollectionService<Invoice> Invoices { get; set; }

		[Dependency]
		public ICollectionService<CreditNote> CreditNotes { get; set; }

		[Dependency]
		public ICollectionService<PurchaseOrder> PurchaseOrders { get; set; }

		[Dependency]
		public ICollectionService<CashBill> CashBills { get; set; }

		[Dependency]
		public ICollectionService<SalesBill> SalesBills { get; set; }

		/// <summary>
		/// The query text is joined to each document type's status exclusion with AND, so it must
		/// be a condition fragment valid for all five document collections; includes is accepted
		/// but never passed on.
		/// </summary>
		public IEnumerable<TaxChargeReportItem> GetCollection( string query = null, string[] includes = null)
		{
			#region build query
			// Void sales bills are left out; the other sales documents and purchase orders exclude
			// their own cancelled status instead.
			string salesBillQuery = string.Format("{0} AND {1}", query,
				DocumentStatusQuery.GenerateNot(SalesBillStatus.Void));
			var taxItems = SalesBills.GetCollection(salesBillQuery).Where(
				x => x.Summary != null).SelectMany(
				x =>
				{
					// A rate of zero leaves the totals unconverted rather than zeroing them;
					// otherwise a summary line with Total 10 on a document with rate 1.5 becomes
					// 15.
					if (x.Currency.Rate != 0)
					{
						// The multiplication writes back into Total on each summary line object
						// handed out by the service. Because SelectMany is deferred, this runs
						// only when the grouping below is materialised with ToList.
						x.Summary.ForEach(y => y.Total = y.Total * x.Currency.Rate);
					}
					return x.Summary;
				});

			string cashbillQuery = string.Format("{0} AND {1}", query,
				DocumentStatusQuery.GenerateNot(CashBillStatus.Canceled));
			var cashbillItems = CashBills.GetCollection(cashbillQuery).Where(x => x.Summary != null).SelectMany(x =>
			{
				if (x.Currency.Rate != 0)
				{
					x.Summary.ForEach(y => y.Total = y.Total * x.Currency.Rate);
				}
				return x.Summary;
			});

			string invoiceQuery = string.Format("{0} AND {1}", query,
				DocumentStatusQuery.GenerateNot(InvoiceStatus.Canceled));
			var invoiceItems = Invoices.GetCollection(invoiceQuery).Where(x => x.Summary != null).SelectMany(x =>
			{
				if (x.Currency.Rate != 0)
				{
					x.Summary.ForEach(y => y.Total = y.Total * x.Currency.Rate);
				}
				return x.Summary;
			});

			string creditNoteQuery = string.Format("{0} AND {1}", query,
				DocumentStatusQuery.GenerateNot(CreditNoteStatus.Canceled, CreditNoteStatus.Canceled));
			var creditNoteItems = CreditNotes.GetCollection(creditNoteQuery).Where(x => x.Summary != null).SelectMany(x =>
			{
				if (x.Currency.Rate != 0)
				{
					x.Summary.ForEach(y => y.Total = y.Total * x.Currency.Rate);
				}
				return x.Summary;
			});

			// Lines are grouped by the pair of tax code and name, so one code seen under two names
			// yields two report items. Null Total or Amount values count as zero. Only Total was
			// scaled by the currency rate; Amount is summed as stored.
			var salesBillTaxes = taxItems.GroupBy(x => new { x.TaxCode, x.Name }).Select(
				x =>
					new TaxChargeReportItem()
					{ Name = x.Key.Name, Total = x.Sum(y => y.Total.GetValueOrDefault()), TaxCode = x.Key.TaxCode, Type = TaxChargeType.Collected, TaxableTotal = x.Sum(y=>y.Amount.GetValueOrDefault()) }).ToList();

			// First().Name equals the key's Name, since Name is part of the grouping key.
			var cashBillTaxes = cashbillItems.GroupBy(x => new { x.TaxCode, x.Name }).Select(
				x =>
					new TaxChargeReportItem()
					{ Name = x.First().Name, Total = x.Sum(y => y.Total.GetValueOrDefault()), TaxCode = x.Key.TaxCode, Type = TaxChargeType.Collected, TaxableTotal = x.Sum(y => y.Amount.GetValueOrDefault()) }).ToList();

			var invoiceTaxes = invoiceItems.GroupBy(x => new { x.TaxCode, x.Name }).Select(
				x =>
					new TaxChargeReportItem()
					{ Name = x.First().Name, Total = x.Sum(y => y.Total.GetValueOrDefault()), TaxCode = x.Key.TaxCode, Type = TaxChargeType.Collected, TaxableTotal = x.Sum(y => y.Amount.GetValueOrDefault()) }).ToList();

			// The credit note tax sum is negated, so two lines with totals 5 and 3 give a Total of
			// -8, while TaxableTotal keeps its positive sum.
			var creditNoteTaxes = creditNoteItems.GroupBy(x => new { x.TaxCode, x.Name }).Select(
				x =>
					new TaxChargeReportItem()
					{ Name = x.Key.Name, Total = -x.Sum(y => y.Total.GetValueOrDefault()), TaxCode = x.Key.TaxCode, Type = TaxChargeType.Collected, TaxableTotal = x.Sum(y => y.Amount.GetValueOrDefault()) }).ToList();
			#endregion


			//Purchase Orders
			#region Purchase Orders
			string purchaseOrderQuery = string.Format("{0} AND {1}", query,
				DocumentStatusQuery.GenerateNot(PurchaseOrderStatus.Canceled));
			// Purchase orders go through the same rate scaling and grouping as the sales documents
			// above.
			var taxItem = PurchaseOrders.GetCollection(purchaseOrderQuery).Where(x => x.Summary != null).SelectMany(x =>
			{
				if (x.Currency.Rate != 0)
				{
					x.Summary.ForEach(y => y.Total = y.Total * x.Currency.Rate);
				}
				return x.Summary;
			});

			// Purchase orders are the only documents reported with type Paid; all sales-side
			// documents use Collected.
			var taxChargeItemsForPurchase = taxItem.GroupBy(x => new { x.TaxCode, x.Name }).Select(
				   x => new TaxChargeReportItem()
				   {
					   Name = x.Key.Name,
					   Total = x.Sum(y => y.Total.GetValueOrDefault()),
					   TaxCode = x.Key.TaxCode,
					   Type = TaxChargeType.Paid,
					   TaxableTotal = x.Sum(y => y.Amount.GetValueOrDefault())
				   }).ToList();
			#endregion

			// Union drops items that compare equal under the report item's equality, and the
			// returned sequence is deferred over the five lists built above.
			return invoiceTaxes.Union(creditNoteTaxes).Union(cashBillTaxes).Union(salesBillTaxes).Union(taxChargeItemsForPurchase);
		}

		/// <summary>
		/// Report items are computed on each read rather than stored, so deletion, single-item
		/// lookup and submission all throw NotSupportedException.
		/// </summary>
		public void Delete(TaxChargeReportItem item)
		{
			throw new NotSupportedException();
		}

		public TaxChargeReportItem GetItem(string id, string[] includes = null)
		{
			throw new NotSupportedException();
		}

		public TaxChargeReportItem GetItemById(int? id, string[] includes = null)
		{
			throw new NotSupportedException();
		}

		public TaxChargeReportItem Submit(TaxChargeReportItem model)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Only StartDate and EndDate of the model are used, as a BETWEEN condition on the document
		/// date. Both bounds are formatted to the minute, so any seconds in them are dropped.
		/// </summary>
		public IResultSet<TaxChargeReportItem> Query(QueryModel query)
		{
			string documentDateQuery = string.Format("(it.Document.Date BETWEEN DATETIME'{0:yyyy-MM-dd HH:mm}' AND DATETIME'{1:yyyy-MM-dd HH:mm}')", query.StartDate, query.EndDate);

			#region build query   
			// From here the steps repeat GetCollection exactly, with the date condition taking the
			// place of the caller's query text.
			string salesBillQuery = string.Format("{0} AND {1}", documentDateQuery,
				DocumentStatusQuery.GenerateNot(SalesBillStatus.Void));
			var taxItems = SalesBills.GetCollection(salesBillQuery).Where(
				x => x.Summary != null).SelectMany(
				x =>
				{
					if (x.Currency.Rate != 0)
					{
						x.Summary.ForEach(y => y.Total = y.Total * x.Currency.Rate);
					}
					return x.Summary;
				});

			string cashbillQuery = string.Format("{0} AND {1}", documentDateQuery,
				DocumentStatusQuery.GenerateNot(CashBillStatus.Canceled));
			var cashbillItems = CashBills.GetCollection(cashbillQuery).Where(x => x.Summary != null).SelectMany(x =>
			{
				if (x.Currency.Rate != 0)
				{
					x.Summary.ForEach(y => y.Total = y.Total * x.Currency.Rate);
				}
				return x.Summary;
			});

			string invoiceQuery = string.Format("{0} AND {1}", documentDateQuery,
				DocumentStatusQuery.GenerateNot(InvoiceStatus.Canceled));
			var invoiceItems = Invoices.GetCollection(invoiceQuery).Where(x => x.Summary != null).SelectMany(x =>
			{
				if (x.Currency.Rate != 0)
				{
					x.Summary.ForEach(y => y.Total = y.Total * x.Currency.Rate);
				}
				return x.Summary;
			});

			string creditNoteQuery = string.Format("{0} AND {1}", documentDateQuery,
				DocumentStatusQuery.GenerateNot(CreditNoteStatus.Canceled, CreditNoteStatus.Canceled));
			var creditNoteItems = CreditNotes.GetCollection(creditNoteQuery).Where(x => x.Summary != null).SelectMany(x =>
			{
				if (x.Currency.Rate != 0)
				{
					x.Summary.ForEach(y => y.Total = y.Total * x.Currency.Rate);
				}
				return x.Summary;
			});

			var salesBillTaxes = taxItems.GroupBy(x => new { x.TaxCode, x.Name }).Select(
				x =>
					new TaxChargeReportItem()
					{ Name = x.Key.Name, Total = x.Sum(y => y.Total.GetValueOrDefault()), TaxCode = x.Key.TaxCode, Type = TaxChargeType.Collected, TaxableTotal = x.Sum(y => y.Amount.GetValueOrDefault()) }).ToList();

			var cashBillTaxes = cashbillItems.GroupBy(x => new { x.TaxCode, x.Name }).Select(
				x =>
					new TaxChargeReportItem()
					{ Name = x.First().Name, Total = x.Sum(y => y.Total.GetValueOrDefault()), TaxCode = x.Key.TaxCode, Type = TaxChargeType.Collected, TaxableTotal = x.Sum(y => y.Amount.GetValueOrDefault()) }).ToList();

			var invoiceTaxes = invoiceItems.GroupBy(x => new { x.TaxCode, x.Name }).Select(
				x =>
					new TaxChargeReportItem()
					{ Name = x.First().Name, Total = x.Sum(y => y.Total.GetValueOrDefault()), TaxCode = x.Key.TaxCode, Type = TaxChargeType.Collected, TaxableTotal = x.Sum(y => y.Amount.GetValueOrDefault()) }).ToList();

			var creditNoteTaxes = creditNoteItems.GroupBy(x => new { x.TaxCode, x.Name }).Select(
				x =>
					new TaxChargeReportItem()
					{ Name = x.Key.Name, Total = -x.Sum(y => y.Total.GetValueOrDefault()), TaxCode = x.Key.TaxCode, Type = TaxChargeType.Collected, TaxableTotal = x.Sum(y => y.Amount.GetValueOrDefault()) }).ToList();
			#endregion


			//Purchase Orders
			#region Purchase Orders
			string purchaseOrderQuery = string.Format("{0} AND {1}", documentDateQuery,
				DocumentStatusQuery.GenerateNot(PurchaseOrderStatus.Canceled));
			var taxItem = PurchaseOrders.GetCollection(purchaseOrderQuery).Where(x => x.Summary != null).SelectMany(x =>
			{
				if (x.Currency.Rate != 0)
				{
					x.Summary.ForEach(y => y.Total = y.Total * x.Currency.Rate);
				}
				return x.Summary;
			});

			var taxChargeItemsForPurchase = taxItem.GroupBy(x => new { x.TaxCode, x.Name }).Select(
				   x => new TaxChargeReportItem()
				   {
					   Name = x.Key.Name,
					   Total = x.Sum(y => y.Total.GetValueOrDefault()),
					   TaxCode = x.Key.TaxCode,
					   Type = TaxChargeType.Paid,
					   TaxableTotal = x.Sum(y => y.Amount.GetValueOrDefault())
				   }).ToList();
			#endregion

			// The union is still lazy at this point; it is evaluated once when copied into the
			// list below.
			var allTaxes = invoiceTaxes.Union(creditNoteTaxes).Union(cashBillTaxes).Union(salesBillTaxes).Union(taxChargeItemsForPurchase);

			// Copying into a concrete list gives the result set a stable list whose Count can be
			// read for TotalItems without re-running the union.
			var items = new List<TaxChargeReportItem>();
			items.AddRange(allTaxes);

			// The whole report is returned at once; TotalItems equals the list's count and
			// PageSize is set to 0.
			return new ResultSet<TaxChargeReportItem>()
			{
				List = items,
				TotalItems = items.Count,
				PageSize = 0
			};
		}
	}
}
