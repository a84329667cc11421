/*
 * Store editing control; the injected StoreEditVM becomes its binding source after the XAML loads.
 */
namespace GarbeZo.Applications
{
	using System.Windows;
	using System.Windows.Controls;
	
	public partial class StoreEditV: UserControl
	{
        public StoreEditV(StoreEditVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
	}
}
