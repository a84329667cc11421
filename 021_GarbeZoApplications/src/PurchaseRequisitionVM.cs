using Microsoft.Practices.Unity;
using Velvolor.Applications;
using Velvolor.Enterprise.Domain;
using GarbeZo.Common;

namespace GarbeZo.Applications
{
	public class PurchaseRequisitionVM : VelvolorDetailVM<PurchaseRequisition>
	{
		public PurchaseRequisitionVM()
		{
			// The lines and their products are loaded together with the requisition.
			this.includes = new string[] { "Lines.Product" };
		}
	}
}
