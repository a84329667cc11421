using System.Windows.Controls;

namespace Grassland
{
    /// <summary>
    /// A role's name and its tree of rules (RoleEditVM), opened from the role list.
    /// </summary>
    public partial class RoleEditView : UserControl
    {
        public RoleEditView(RoleEditVM viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
