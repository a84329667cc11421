using System.Windows;
using System.Windows.Controls;
using Grassland.Applications;

namespace GarbeZo.Applications
{
	/// <summary>
	/// List view with no members of its own beyond ListV.
	/// </summary>
	public class PurchaseRequisitionsV : ListV
	{
		public PurchaseRequisitionsV()
		{
		}
	}
}
