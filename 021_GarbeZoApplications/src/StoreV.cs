/*
 * Shows a store read-only: fields render in display mode and the accept/reject panel is collapsed.
 */
namespace GarbeZo.Applications
{
	using Grassland.Applications;
	using Grassland.Dynamics.Controls;
	using System.Windows;
	using System.Windows.Controls;
	
	public class StoreV: WorkV
	{
		
		public StoreV()
		{
			AutoField.SetFieldType(this, GenerationType.Display);
			acceptRejectPanel.Visibility = Visibility.Collapsed;
		}
	}
}
