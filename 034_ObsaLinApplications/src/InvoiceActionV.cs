/*
 * Declares an ActionV subclass for invoices, tagged RibbonContextual with "Invoice" and "Blue".
 */
using Grassland.Declarative;
using System.Windows.Controls;
using Grassland.Foundation;
using Grassland.Applications;
using Grassland.Infrastructure;

namespace ObsaLin.Applications
{
	[RibbonContextual("Invoice", "Blue")]
	public class InvoiceActionV:ActionV
	{
		public InvoiceActionV()
		{
		}
	}
}
