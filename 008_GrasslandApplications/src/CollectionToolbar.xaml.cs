using System.Windows.Controls;

namespace Grassland.Applications
{
    /// <summary>
    /// The command bar (PART_CollectionToolBar) of a CollectionVBase grid, bound to its collection
    /// view model's commands.
    /// </summary>
    public partial class CollectionToolbar : UserControl
    {
        public CollectionToolbar()
        {
            InitializeComponent();
        }
    }
}
