/*
 * Code-behind for a WPF user control whose layout comes entirely from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// BaseProductFormV.xaml 的交互逻辑
    /// </summary>
    public partial class BaseProductFormV : UserControl
    {
        public BaseProductFormV()
        {
            // Loads the XAML markup; without this call the control shows nothing and named
            // elements stay null.
            this.InitializeComponent();
        }
    }
}
