using System.Windows.Controls;

namespace Grassland.Applications
{
    /// <summary>
    /// A form screen: the fields its WorkVM adds are generated in a responsive grid, under the
    /// view name and above the accept/reject panel. Derived views are paired with their VM by name.
    /// </summary>
    public partial class WorkV : UserControl
    {
        public WorkV()
        {
            InitializeComponent();
        }
    }
}
