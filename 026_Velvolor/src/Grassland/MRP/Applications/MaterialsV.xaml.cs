/*
 * Code-behind for the materials list view: loads its XAML-defined UI and uses the injected
 * MaterialsVM as DataContext.
 */
using Grassland.Applications;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// MaterialsV.xaml 的交互逻辑
    /// </summary>
    public partial class MaterialsV : CollectionVBase
    {
        public MaterialsV(MaterialsVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
