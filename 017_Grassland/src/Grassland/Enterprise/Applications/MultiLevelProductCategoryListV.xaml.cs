/*
 * WPF user control whose code-behind only loads the content defined in its XAML.
 */
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// MultiLevelProductCategoryListV.xaml 的交互逻辑
    /// </summary>
    public partial class MultiLevelProductCategoryListV : UserControl
    {
        public MultiLevelProductCategoryListV()
        {
            // Named XAML elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
