/*
 * WPF user control code-behind with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// MRNLinesV.xaml 的交互逻辑
    /// </summary>
    public partial class MRNLinesV : UserControl
    {
        public MRNLinesV()
        {
            // Builds the XAML-defined element tree; named elements are unset until this runs.
            InitializeComponent();
        }
    }

  
}
