/*
 * Code-behind for a WPF user control that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
	/// <summary>
	/// ProductPackageV.xaml 的交互逻辑
	/// </summary>
	public partial class ProductPackageV : UserControl
	{
		public ProductPackageV()
		{
			// Elements named in the markup stay null until this call runs.
			this.InitializeComponent();
		}
	}
}
