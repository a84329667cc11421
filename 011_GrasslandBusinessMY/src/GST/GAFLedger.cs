using System;
using System.Xml.Serialization;

namespace Grassland.Business.MY.GST
{
    [XmlType(TypeName = "LedgerEntry")]
	public class GAFLedger
	{

		/// <summary>
		/// Emits one ledger line; field order must match the layout readers expect, with every
		/// field followed by a bar.
		/// </summary>
		public string ToGAFString()
		{
			// Text fields are written as is, so a bar inside a description or name would shift the
			// following columns.
			return RecordIdentifier + '|' + TransactionDate.ToString("d/M/yyyy") + '|' + AccountID + '|' + AccountName + '|' + TransactionDescription + '|' + Name + '|' + TransactionID + '|' + SourceDocumentID + '|' + SourceType + '|' + Debit.ToString("F2") + '|' + Credit.ToString("F2") + '|' + Balance.ToString("F2") + '|';
		}

		/// <summary>
		/// [RecordIdentifier]: L (Constant for GAF Ledger)
		/// </summary>
		public string RecordIdentifier
		{
			get { return "L"; }
		}
		/// <summary>
		/// TransactionDate: Date of the transaction.
		/// </summary>
		[XmlIgnore]
		public DateTime TransactionDate { get; set; }

		/// <summary>
		/// The date travels as text so the XML keeps a plain yyyy-MM-dd form without a time part.
		/// </summary>
		[XmlElement("TransactionDate")]
		public string TransactionDateString
		{
			get { return TransactionDate.ToString("yyyy-MM-dd"); }
			// Throws on an unparsable date, unlike the amount setters that ignore bad text.
			set { TransactionDate = DateTime.Parse(value); }
		}
		/// <summary>
		/// [GL Account Id]: Corresponding approved G/L account number that has the prescribed tax code.
		/// </summary>
		public string AccountID { get; set; }
		/// <summary>
		/// [GL Account Name]: Corresponding approved G/L account name that has the prescribed tax code.
		/// </summary>
		public string AccountName { get; set; }
		/// <summary>
		/// [TransactionDescription]: Description describing the nature of the underlying transaction.
		/// </summary>
		public string TransactionDescription { get; set; }
		/// <summary>
		/// [Name]: Name. This should always reflect the counter party for the underlying transaction.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// [TransactionID]: Unique transaction id that links the debit entry and its respective credit entries.
		/// </summary>
		public string TransactionID { get; set; }
		/// <summary>
		/// [SourceDocumentID]: Linkage to source document. Individual transactions - This should be mapped to the invoice number of the related document. Consolidated Entries - This should be mapped to the G/L entry number or transaction reference number or journal reference number.
		/// </summary>
		public string SourceDocumentID { get; set; }
		/// <summary>
		/// [SourceType]: Source type of the entry. Users are expected to provide their own list of source types during initial discussions with IRB. This should be consistent with prescribed global standards.
		/// </summary>
		public string SourceType { get; set; }
		/// <summary>
		/// [Debit]: Debit amount [As per code table 'AuditFileDebitCreditCode'].
		/// </summary>
		[XmlIgnore]
		public decimal Debit { get; set; }
		[XmlElement("Debit")]
		public string DebitString
		{
			// F2 rounds to two places, so 10.005 is written as 10.01 or 10.00 depending on
			// midpoint rounding.
			get { return Debit.ToString("F2"); }
			set
			{
				// Bad text is ignored silently, leaving the amount at its current value.
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					Debit = newValue;
				}
			}
		}
		/// <summary>
		/// [Credit]: Credit amount [As per code table 'AuditFileDebitCreditCode']
		/// </summary>
		[XmlIgnore]
		public decimal Credit { get; set; }
		[XmlElement("Credit")]
		public string CreditString
		{
			get { return Credit.ToString("F2"); }
			set
			{
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					Credit = newValue;
				}
			}
		}
		/// <summary>
		/// [Balance]: Balance amount. Balance is positive if it is a debit balance and negative if it is a credit balance
		/// </summary>
		[XmlIgnore]
		public decimal Balance { get; set; }
		[XmlElement("Balance")]
		public string BalanceString
		{
			get { return Balance.ToString("F2"); }
			set
			{
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					Balance = newValue;
				}
			}
		}
	}
}
