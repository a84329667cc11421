using Microsoft.Practices.EnterpriseLibrary.Validation;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;

namespace Grassland.Tabs
{
    /// <summary>
    /// LoginRG.xaml 的互動邏輯
    /// </summary>
    public partial class LoginRG : RibbonGroup
    {
        public LoginRG()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Return in the password box runs the login command; a DataContext that is not MainTabVM
        /// throws here.
        /// </summary>
        private void PasswordBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                    (this.DataContext as MainTabVM).LogInCommand.Execute(null);
            }
        }

        /// <summary>A PasswordBox does not bind its password: it is handed to the view model as typed.</summary>
        private void PasswordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.DataContext as MainTabVM).Password = ((PasswordBox)sender).Password;
        }
    }
}
