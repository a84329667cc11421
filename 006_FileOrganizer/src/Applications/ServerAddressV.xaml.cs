/*
 * Code-behind for a WPF user control whose content comes from its paired XAML.
 */
using System.Windows.Controls;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// ServerAddressV.xaml 的交互逻辑
    /// </summary>
    public partial class ServerAddressV : UserControl
    {
        public ServerAddressV()
        {
            // Loads the XAML-defined content; without this call the control renders empty.
            InitializeComponent();
        }
    }
}
