using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;

namespace GarbeZo.Applications
{
	/// <summary>
	/// Detail view model for one purchase requisition that asks for the include path
	/// "Lines.Product".
	/// </summary>
	public class PurchaseRequisitionVM : GrasslandDetailVM<PurchaseRequisition>
	{
		public PurchaseRequisitionVM()
		{
			this.includes = new string[] { "Lines.Product" };
		}
	}
}
