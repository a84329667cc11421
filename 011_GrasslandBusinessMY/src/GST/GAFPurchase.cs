using System;
using System.Xml.Serialization;

namespace Grassland.Business.MY.GST
{
	public class GAFPurchase
	{
		/// <summary>
		/// Emits one purchase line; fourteen fields each end with a bar, so the line ends with a
		/// bar.
		/// </summary>
		public string ToGAFString()
		{
			// The invoice date uses d/M/yyyy here but yyyy-MM-dd in XML.
			return RecordIdentifier + '|' + SupplierName + '|' + SupplierBRN + '|' + InvoiceDate.ToString("d/M/yyyy") + '|' + InvoiceNo + '|' + ImportDeclarationNumber + '|' + LineNumber + '|' + ProductDescription + '|' + PurchaseValue.ToString("F2") + '|' + PurchaseValueGSTAmount.ToString("F2") + '|' + TaxCode + '|' + ForeignCurrencyCode + '|' + PurchaseForeignCurrencyAmount.ToString("F2") + '|' + PurchaseCurrencyPurchaseAmountGST.ToString("F2") + '|';
		}

		/// <summary>
		/// [RecordIdentifier]: P (Constant for GAF Purchase)
		/// </summary>
		public string RecordIdentifier
		{
			get { return "P"; }
		}
		/// <summary>
		/// [SupplierName]: Name of supplier. Users to specify the supplier's name for invoice that does not require a valid company registration number.
		/// </summary>
		public string SupplierName { get; set; }
		/// <summary>
		/// [SupplierBRN]: Business registration identification number of the supplier.
		/// </summary>
		public string SupplierBRN { get; set; }
		/// <summary>
		/// [InvoiceDate]: Date the original invoice is issued. 
		/// </summary>
		[XmlIgnore]
		public DateTime InvoiceDate { get; set; }

		/// <summary>
		/// Culture-dependent parse; an ambiguous day/month string may be read in the local order.
		/// </summary>
		[XmlElement("InvoiceDate")]
		public string InvoiceDateString
		{
			get { return InvoiceDate.ToString("yyyy-MM-dd"); }
			set { InvoiceDate = DateTime.Parse(value); }
		}

		/// <summary>
		/// [InvoiceNo]: Original invoice number of the supplier. For supplier who do not have invoice numbers or if the transaction is a non-invoice related transactions, users to provide a unique transaction id that will enable the users to track the respective transactions.
		/// </summary>
		[XmlElement("InvoiceNumber")]
		public string InvoiceNo { get; set; }
		/// <summary>
		/// [ImportDeclarationNumber]: Import declaration number
		/// </summary>
		[XmlElement("ImportDeclarationNo")]
		public string ImportDeclarationNumber { get; set; }
		/// <summary>
		/// [LineNumber]: Line number in the purchase transactions. If the records are sorted in descending order of the total purchase value by Supplier BRN and Invoice, then this line number can be used to identify each record.
		/// </summary>
		public string LineNumber { get; set; }
		/// <summary>
		/// [ProductDescription]: Description of purchased goods or services
		/// </summary>
		public string ProductDescription { get; set; }
		/// <summary>
		/// [PurchaseValue]: Total purchase value in functional currency
		/// </summary>
		[XmlIgnore]
		public decimal PurchaseValue { get; set; }
		/// <summary>
		/// The XML element names differ from the property names and must stay fixed for existing
		/// readers.
		/// </summary>
		[XmlElement("PurchaseValueMYR")]
		public string PurchaseValueString
		{
			get { return PurchaseValue.ToString("F2"); }
			set
			{
				// Unparsable text leaves the value unchanged rather than raising an error.
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					PurchaseValue = newValue;
				}
			}
		}
		/// <summary>
		/// [PurchaseValueGSTAmount]: Total input GST paid in functional currency
		/// </summary>
		[XmlIgnore]
		public decimal PurchaseValueGSTAmount { get; set; }
		[XmlElement("GSTValueMYR")]
		public string PurchaseValueGSTAmountString
		{
			get { return PurchaseValueGSTAmount.ToString("F2"); }
			set
			{
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					PurchaseValueGSTAmount = newValue;
				}
			}
		}
		/// <summary>
		/// [TaxCode]: Prescribed tax code
		/// </summary>
		public string TaxCode { get; set; }
		/// <summary>
		/// [ForeignCurrencyCode]: Currency code of functional currency (based on code table provided for the GAF 'AuditFileCurrencyCode')
		/// </summary>
		[XmlElement("FCYCode")]
		public string ForeignCurrencyCode { get; set; }
		/// <summary>
		/// [PurchaseFCYAmount]: Total purchase value in functional currency
		/// </summary>
		[XmlIgnore]
		public decimal PurchaseForeignCurrencyAmount { get; set; }
		/// <summary>
		/// The foreign currency amount is written with two decimals like the functional amounts.
		/// </summary>
		[XmlElement("PurchaseFCY")]
		public string PurchaseForeignCurrencyAmountString
		{
			get { return PurchaseForeignCurrencyAmount.ToString("F2"); }
			set
			{
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					PurchaseForeignCurrencyAmount = newValue;
				}
			}
		}
		/// <summary>
		/// [PurchaseCurrencyPurchaseGSTAmount]: Total input GST paid in functional currency
		/// </summary>
		[XmlIgnore]
		public decimal PurchaseCurrencyPurchaseAmountGST { get; set; }
		/// <summary>
		/// Shares the element name used by the supply record; the two types are told apart only by
		/// their enclosing list.
		/// </summary>
		[XmlElement("GSTFCY")]
		public string PurchaseCurrencyPurchaseAmountGSTString
		{
			get { return PurchaseCurrencyPurchaseAmountGST.ToString("F2"); }
			set
			{
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					PurchaseCurrencyPurchaseAmountGST = newValue;
				}
			}
		}
	}
}
