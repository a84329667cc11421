/*
 * Code-behind for a list's bottom bar; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Applications
{
	/// <summary>
	/// ListBottomBarV.xaml 的交互逻辑
	/// </summary>
	public partial class ListBottomBarV : UserControl
	{
		public ListBottomBarV()
		{
			InitializeComponent();
		}
	}
}
