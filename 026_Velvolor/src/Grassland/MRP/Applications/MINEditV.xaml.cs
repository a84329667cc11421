/*
 * Builds the control defined in its XAML, then sets the view model passed to the constructor as
 * DataContext so bindings resolve against it.
 */
using Grassland.Infrastructure;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// MINEditV.xaml 的交互逻辑
    /// </summary>
    public partial class MINEditV : UserControl
    {
        public MINEditV(MINEditVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }

}
