/*
 * Hosts the user detail screen and binds its XAML to the UserDetailVM passed in.
 */
using System.Windows.Controls;

namespace Grassland
{
    /// <summary>
    /// Interaction logic for UserDetailV.xaml
    /// </summary>
    public partial class UserDetailV : UserControl
    {
        public UserDetailV(UserDetailVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
