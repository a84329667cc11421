/*
 * Code-behind for a WPF user control with no state or logic beyond loading its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using MaterialDesignThemes.Wpf;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// ExplorerV.xaml 的交互逻辑
    /// </summary>
    public partial class ExplorerV : UserControl
    {
        public ExplorerV()
        {
            // Builds the control's element tree from its XAML; named elements stay unset until
            // this runs.
            InitializeComponent();
        }
    }
}
