using System.Windows.Controls;

namespace Grassland
{
    /// <summary>
    /// Interaction logic for UserNewV.xaml
    /// </summary>
    public partial class UserNewV : UserControl
    {
        /// <summary>
        /// The view model is injected and set as data context for binding.
        /// </summary>
        public UserNewV(UserNewVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
