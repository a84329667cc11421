/*
 * Code-behind that builds the work sheet edit form and binds it to the view model it receives.
 */
using Grassland.Applications;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// WorkSheetEditV.xaml 的交互逻辑
    /// </summary>
    public partial class WorkSheetEditV : UserControl
    {
        public WorkSheetEditV(Grassland.MRP.Applications.WorkSheetEditVM vm)
        {
            InitializeComponent();
            // Set after InitializeComponent so the XAML bindings resolve against the given view
            // model.
            this.DataContext = vm;
        }
    }
}
