/*
 * Hosts the change-password screen and binds its XAML to the ChangePasswordVM passed in by the
 * caller.
 */
using System.Windows.Controls;

namespace Grassland
{
    /// <summary>
    /// Interaction logic for ChangePasswordV.xaml
    /// </summary>
    public partial class ChangePasswordV : UserControl
    {
        public ChangePasswordV(ChangePasswordVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
