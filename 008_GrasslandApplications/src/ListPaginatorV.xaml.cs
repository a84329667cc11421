/*
 * Code-behind for a list paginator control; the constructor loads the layout defined in the
 * matching XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Grassland.Applications
{
	/// <summary>
	/// ListPaginatorV.xaml 的交互逻辑
	/// </summary>
	public partial class ListPaginatorV : UserControl
	{
		public ListPaginatorV()
		{
			InitializeComponent();
		}
		private void TextBox_KeyUp(object sender, KeyEventArgs e)
		{
		}
	}
}
