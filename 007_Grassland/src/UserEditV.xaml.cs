using System.Windows.Controls;

namespace Grassland
{
    /// <summary>
    /// A user's roles; its view model (UserEditVM) is paired by name when the view is created.
    /// </summary>
    public partial class UserEditV : UserControl
    {
        public UserEditV()
        {
            InitializeComponent();
        }
    }
}
