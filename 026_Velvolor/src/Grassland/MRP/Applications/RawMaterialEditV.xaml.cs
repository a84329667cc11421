/*
 * Code-behind that takes its view model through the constructor and sets it as DataContext once
 * InitializeComponent has built the XAML tree.
 */
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Interaction logic for RawMaterialEditV.xaml
    /// </summary>
    public partial class RawMaterialEditV : UserControl
    {
        public RawMaterialEditV(RawMaterialEditVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
