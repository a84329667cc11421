/*
 * Code-behind for the selection grid view; its constructor only loads the markup.
 */
using Grassland.Dynamics.Controls;
using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
	/// <summary>
	/// Interaction logic for SelectionGridV.xaml
	/// </summary>
	public partial class SelectionGridV : UserControl
	{
		public SelectionGridV()
		{
			InitializeComponent();
		}
	}
}
