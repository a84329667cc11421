/*
 * Code-behind for a list update view; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Applications
{
	/// <summary>
	/// ListUpdateV.xaml 的交互逻辑
	/// </summary>
	public partial class ListUpdateV : UserControl
	{
		public ListUpdateV()
		{
			InitializeComponent();
		}
	}
}
