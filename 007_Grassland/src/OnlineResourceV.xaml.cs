/*
 * View whose data context is the view model passed to its constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland
{
	public partial class OnlineResourceV : UserControl
	{
		public OnlineResourceV(OnlineResourceVM vm)
		{
			InitializeComponent();
			this.DataContext = vm;
		}
	}
}
