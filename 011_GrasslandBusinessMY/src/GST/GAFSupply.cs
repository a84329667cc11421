using System;
using System.Xml.Serialization;

namespace Grassland.Business.MY.GST
{
	public class GAFSupply
	{
		/// <summary>
		/// Emits one supply line; it carries Country, which purchase lines do not, so its columns
		/// differ after the tax code.
		/// </summary>
		public string ToGAFString()
		{
			// Null text fields become empty fields; a bar inside any text would add a column.
			return RecordIdentifier + '|' + CustomerName + '|' + CustomerBRN + '|' + InvoiceDate.ToString("d/M/yyyy") + '|' + InvoiceNo + '|' + LineNumber + '|' + ProductDescription + '|' + SalesValue.ToString("F2") + '|' + SalesValueGSTAmount.ToString("F2") + '|' + TaxCode + '|' + Country + '|' + ForeignCurrencyCode + '|' + SalesForeignCurrencyAmount.ToString("F2") + '|' + SalesCurrencySalesAmountGST.ToString("F2") + '|';
		}

		/// <summary>
		/// [RecordIdentifier]: S (Constant for GAF Supply)
		/// </summary>
		public string RecordIdentifier
		{
			get { return "S"; }
		}
		/// <summary>
		/// [CustomerName]: Name of customer. Users to specify the customer's name for invoice that does not require a valid company registration number. For example: Retail sales.
		/// </summary>
		public string CustomerName { get; set; }
		/// <summary>
		/// [CustomerBRN]: Business registration identification number of the customer.
		/// </summary>
		public string CustomerBRN { get; set; }
		/// <summary>
		/// [InvoiceDate]: Date the original invoice is issued.
		/// </summary>
		[XmlIgnore]
		public DateTime InvoiceDate { get; set; }

		/// <summary>
		/// ISO form for XML; the bar file writes the same date as d/M/yyyy.
		/// </summary>
		[XmlElement("InvoiceDate")]
		public string InvoiceDateString
		{
			get { return InvoiceDate.ToString("yyyy-MM-dd"); }
			// Throws on unparsable text, failing deserialization of the whole file.
			set { InvoiceDate = DateTime.Parse(value); }
		}

		/// <summary>
		/// [InvoiceNo]: Original invoice number. For customer who do not have invoice numbers or if the transaction is a non-invoice related transactions, users to provide a unique transaction id that will enable the users to track the respective transactions.
		/// </summary>
		[XmlElement("InvoiceNumber")]
		public string InvoiceNo { get; set; }
		/// <summary>
		/// [LineNumber]: Line number in the supply transactions. If the records are sorted in descending order of the total supply value by Customer BRN and Invoice, then this line number can be used to identify each record.
		/// </summary>
		public string LineNumber { get; set; }
		/// <summary>
		/// [ProductDescription]: Description of supplied goods or services
		/// </summary>
		public string ProductDescription { get; set; }
		/// <summary>
		/// [SalesValue]: Total supply value in functional currency.
		/// </summary>
		[XmlIgnore]
		public decimal SalesValue { get; set; }
		/// <summary>
		/// Element name kept distinct from the property name; changing it breaks compatibility with
		/// written files.
		/// </summary>
		[XmlElement("SupplyValueMYR")]
		public string SalesValueString
		{
			get { return SalesValue.ToString("F2"); }
			set
			{
				// Unparsable text keeps the existing value, zero for a new record.
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					SalesValue = newValue;
				}
			}
		}
		/// <summary>
		/// [SalesValueGSTAmount]: Total output GST collected in functional currency. 
		/// </summary>
		[XmlIgnore]
		public decimal SalesValueGSTAmount { get; set; }
		[XmlElement("GSTValueMYR")]
		public string SalesValueGSTAmountString
		{
			get { return SalesValueGSTAmount.ToString("F2"); }
			set
			{
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					SalesValueGSTAmount = newValue;
				}
			}
		}
		/// <summary>
		/// [TaxCode]: Prescribed tax code
		/// </summary>
		public string TaxCode { get; set; }
		/// <summary>
		/// [Country]:  Country of destination for export. If not to a particular country, users are to state as "Overseas”.
		/// </summary>
		public string Country { get; set; }
		/// <summary>
		/// [ForeignCurrencyCode]: Currency code of functional currency (based on code table provided for the GAF 'AuditFileCurrencyCode') 
		/// </summary>
		[XmlElement("FCYCode")]
		public string ForeignCurrencyCode { get; set; }
		/// <summary>
		/// [SalesFCYAmount]: Total supply value. Users to state amount in foreign currency if Supplier is using a foreign currency other than functional currency.
		/// </summary>
		[XmlIgnore]
		public decimal SalesForeignCurrencyAmount { get; set; }
		/// <summary>
		/// Written with two decimals; a value of 99.999 becomes 100.00.
		/// </summary>
		[XmlElement("SupplyFCY")]
		public string SalesForeignCurrencyAmountString
		{
			get { return SalesForeignCurrencyAmount.ToString("F2"); }
			set
			{
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					SalesForeignCurrencyAmount = newValue;
				}
			}
		}
		/// <summary>
		/// [SalesCurrencySalesAmountGST]:	Total output GST collected in functional currency 
		/// </summary>
		[XmlIgnore]
		public decimal SalesCurrencySalesAmountGST { get; set; }
		[XmlElement("GSTFCY")]
		public string SalesCurrencySalesAmountGSTString
		{
			get { return SalesCurrencySalesAmountGST.ToString("F2"); }
			set
			{
				// Parsing uses the current culture, so files must be read under a culture
				// compatible with the writer's.
				decimal newValue = 0;
				if (Decimal.TryParse(value, out newValue))
				{
					SalesCurrencySalesAmountGST = newValue;
				}
			}
		}
	}
}
