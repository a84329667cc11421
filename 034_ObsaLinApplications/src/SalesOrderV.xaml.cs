/*
 * Code-behind that builds the sales order view and binds it to the view model it is given.
 */
using Grassland.Applications;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
	/// <summary>
	/// SalesOrderV.xaml 的交互逻辑
	/// </summary>
	public partial class SalesOrderV : UserControl
	{
		public SalesOrderV(SalesOrderVM vm)
		{
			InitializeComponent();
            DataContext = vm;
		}
	}
}
