/*
 * Code-behind for the category tree control: it builds the markup, makes the injected view model
 * the data context, and attaches a handler to the tree's SourceUpdated event.
 */
using Grassland.Enterprise.Domain.DTO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// MultiLevelProductCategoryV.xaml 的交互逻辑
    /// </summary>
    public partial class MultiLevelProductCategoryV : UserControl
    {
        public MultiLevelProductCategoryV(MultiLevelProductCategoryVM vm)
        {
            InitializeComponent();
            // The data context is set after InitializeComponent, so the markup's bindings resolve
            // against the view model's properties.
            this.DataContext = vm;
            treeView.SourceUpdated += TreeView_SourceUpdated;
        }

        private void TreeView_SourceUpdated(object sender, DataTransferEventArgs e)
        {

        }
    }
}
