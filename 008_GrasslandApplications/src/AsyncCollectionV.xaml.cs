using System.Windows.Controls;

namespace Grassland.Applications
{
    /// <summary>
    /// The command and paging bar (PART_CollectionToolBar) of an AsyncCollectionVBase grid, bound
    /// to its asynchronous collection view model.
    /// </summary>
    public partial class AsyncCollectionV : UserControl
    {
        public AsyncCollectionV()
        {
            InitializeComponent();
        }
    }
}
