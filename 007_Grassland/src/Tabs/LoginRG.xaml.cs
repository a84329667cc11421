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
                    ((this.DataContext as MainTabVM).LogInCommand.Execute(null));
            }
        }
    }
}
