/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout; it adds no
 * state or logic.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Microsoft.Practices.Prism.Commands;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// BOMLinesV.xaml 的交互逻辑
    /// </summary>
    public partial class BOMLinesV : UserControl
    {
        public BOMLinesV()
        {
            // Builds the control's elements from its compiled XAML; without this call the control
            // shows nothing.
            InitializeComponent();
        }
    }
}
