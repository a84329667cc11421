/*
 * Store list view, adding nothing to the base list view.
 */
namespace GarbeZo.Applications
{
	using System.Windows;
	using System.Windows.Controls;
	using Grassland.Applications;
	
	public class StoreListV: ListV
	{
	}
}
