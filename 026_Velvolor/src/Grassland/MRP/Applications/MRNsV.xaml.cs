/*
 * Code-behind for the material return note list: loads the XAML-defined UI and uses the injected
 * MRNsVM as DataContext.
 */
using Grassland.Applications;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// MRNsV.xaml 的交互逻辑
    /// </summary>
    public partial class MRNsV : CollectionVBase
    {
        public MRNsV(MRNsVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
