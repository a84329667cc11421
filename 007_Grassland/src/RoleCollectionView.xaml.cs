/*
 * Code-behind for a user control that takes its view model through its constructor and binds it as
 * data context.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System.Windows.Controls;
namespace Grassland
{
    /// <summary>
    /// RoleCollectionView.xaml 的交互逻辑
    /// </summary>
    public partial class RoleCollectionView : UserControl
    {
        public RoleCollectionView(RoleCollectionViewModel viewModel)
        {
            InitializeComponent();
            // Bindings declared in the markup resolve against this injected view model.
            this.DataContext = viewModel;
        }
    }
}
