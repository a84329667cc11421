/*
 * Holds the five record lists that make up one GST audit file, serialized under a GSTAuditFile
 * root.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Grassland.Business.MY.GST.Domains
{
	[XmlRoot(ElementName = "GSTAuditFile")]
	public class GAFcontainer
	{
		/// <summary>
		/// The lists start null, so callers must assign them before serializing.
		/// </summary>
		public List<GAFCompany> Companies { get; set; }
		public List<GAFPurchase> Purchases { get; set; }
		public List<GAFSupply> Supplies { get; set; }
		public List<GAFLedger> Ledger { get; set; }
		[XmlElement(ElementName = "")]
		public List<GAFFooter> Footer { get; set; }
	}
}
