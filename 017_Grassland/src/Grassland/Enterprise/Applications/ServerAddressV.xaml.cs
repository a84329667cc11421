/*
 * Code-behind for the server address view; it builds the XAML content and binds it to the injected
 * view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// ServerAddressV.xaml 的交互逻辑
    /// </summary>
    public partial class ServerAddressV : UserControl
    {
        public ServerAddressV(ServerAddressVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
