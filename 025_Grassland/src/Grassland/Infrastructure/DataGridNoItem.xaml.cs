/*
 * Code-behind for a user control that only loads its XAML-defined content when constructed.
 */
using System.Windows.Controls;

namespace Grassland.Infrastructure
{
    /// <summary>
    ///     DataGridNoItem.xaml 的交互逻辑
    /// </summary>
    public partial class DataGridNoItem : UserControl
    {
        public DataGridNoItem()
        {
            this.InitializeComponent();
        }
    }
}
