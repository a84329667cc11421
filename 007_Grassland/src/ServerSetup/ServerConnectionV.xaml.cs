/*
 * Hosts the server connection view and binds it to the view model supplied by the caller.
 */
using System.Windows.Controls;
using Microsoft.Win32;

namespace Grassland.ServerSetup
{
    /// <summary>
    /// ServerConnectionV.xaml 的互動邏輯
    /// </summary>
    public partial class ServerConnectionV : UserControl
    {
        public ServerConnectionV(ServerConnectionVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
