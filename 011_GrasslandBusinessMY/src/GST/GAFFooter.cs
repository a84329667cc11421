using System;
using System.Xml.Serialization;

namespace Grassland.Business.MY.GST
{
	public class GAFFooter
	{
		/// <summary>
		/// Emits the totals line; amounts use two decimals, so 1234.5 prints as 1234.50.
		/// </summary>
		public string ToGAFString()
		{
			// Counts and sums are taken as set by the caller; nothing here checks them against the
			// other record lists.
			return RecordIdentifier + '|' + PurchaseCount + '|' + PurchaseAmountSum.ToString("F2") + '|' + PurchaseGSTAmountGST.ToString("F2") + '|' + SupplyCount + '|' + SupplyAmountSum.ToString("F2") + '|' + SupplyGSTAmountSum.ToString("F2") + '|' + LedgerCount + '|' + DebitSum.ToString("F2") + '|' + CreditSum.ToString("F2") + '|' + BalanceSum.ToString("F2") + '|';
		}

		/// <summary>
		/// [RecordIdentification]: F (constant to distinguish record type)
		/// </summary>
		public string RecordIdentifier
		{
			get { return "F"; }
		}
		/// <summary>
		/// [TotalPurchaseCount]: Total number of purchase transactions
		/// </summary>
		[XmlElement("TotalPurchaseCount")]
		public int PurchaseCount { get; set; }
		/// <summary>
		/// [TotalPurchaseAmount]: Total purchase value
		/// </summary>
		[XmlIgnore]
		public decimal PurchaseAmountSum { get; set; }
		[XmlElement("TotalPurchaseAmount")]
		public string PurchaseAmountSumString
		{
			get { return PurchaseAmountSum.ToString("F2"); }
			set
			{
				// Text that fails to parse leaves the previous value, which is zero on a new
				// object, instead of throwing.
				decimal newValue = 0;
				// Parsing follows the current culture, so a decimal comma or grouping symbol can
				// be read differently on other machines.
				if (Decimal.TryParse(value, out newValue))
				{
					PurchaseAmountSum = newValue;
				}
			}
		}
		/// <summary>
		/// [TotalGSTAmount]: Total input GST paid
		/// </summary>
		[XmlIgnore]
		public decimal PurchaseGSTAmountGST { get; set; }
		/// <summary>
		/// The element name differs from the property name; renaming either breaks files already
		/// written.
		/// </summary>
		[XmlElement("TotalPurchaseAmountGST")]
		public string PurchaseGSTAmountGSTString
		{
			get { return PurchaseGSTAmountGST.ToString("F2"); }
			set
			{
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					PurchaseGSTAmountGST = newValue;
				}
			}
		}
		/// <summary>
		/// [TotalSupplyCount]: Total number of supply transactions
		/// </summary>
		[XmlElement("TotalSupplyCount")]
		public int SupplyCount { get; set; }
		/// <summary>
		/// [TotalSupplyAmount]: Total supply value
		/// </summary>
		[XmlIgnore]
		public decimal SupplyAmountSum { get; set; }
		[XmlElement("TotalSupplyAmount")]
		public string SupplyAmountSumString
		{
			get { return SupplyAmountSum.ToString("F2"); }
			set
			{
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					SupplyAmountSum = newValue;
				}
			}
		}
		/// <summary>
		/// [TotalSupplyAmountGST]: Total output GST collected
		/// </summary>
		[XmlIgnore]
		public decimal SupplyGSTAmountSum { get; set; }
		[XmlElement("TotalSupplyAmountGST")]
		public string SupplyGSTAmountSumString
		{
			get { return SupplyGSTAmountSum.ToString("F2"); }
			set
			{
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					SupplyGSTAmountSum = newValue;
				}
			}
		}
		/// <summary>
		/// [TotalLedgerCount]: Total number of GL trial balance records including all ledger accounts and tax codes
		/// </summary>
		[XmlElement("TotalLedgerCount")]
		public int LedgerCount { get; set; }
		/// <summary>
		/// [TotalLedgerDebit]: Total Debit balance including all ledger accounts and tax codes in functional currency 
		/// </summary>
		[XmlIgnore]
		public decimal DebitSum { get; set; }
		[XmlElement("TotalLedgerDebit")]
		public string DebitSumString
		{
			get { return DebitSum.ToString("F2"); }
			set
			{
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					DebitSum = newValue;
				}
			}
		}
		/// <summary>
		/// [TotalLedgerCredit]: Total Credit balance including all ledger accounts and tax codes in functional currency 
		/// </summary>
		[XmlIgnore]
		public decimal CreditSum { get; set; }
		[XmlElement("TotalLedgerCredit")]
		public string CreditSumString
		{
			get { return CreditSum.ToString("F2"); }
			set
			{
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					CreditSum = newValue;
				}
			}
		}
		/// <summary>
		/// [TotalLedgerBalance]: Total balance including all ledger accounts and tax codes in functional currency. Positive balance represents Debit balance.
		/// </summary> 
		[XmlIgnore]
		public decimal BalanceSum { get; set; }
		[XmlElement("TotalLedgerBalance")]
		public string BalanceSumString
		{
			get { return BalanceSum.ToString("F2"); }
			set
			{
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					BalanceSum = newValue;
				}
			}
		}
	}
}
