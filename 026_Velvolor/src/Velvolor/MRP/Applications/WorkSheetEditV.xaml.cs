using Velvolor.Applications;
using Velvolor.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Velvolor.MRP.Applications
{
    /// <summary>
    /// WorkSheetEditV.xaml 的交互逻辑
    /// </summary>
    public partial class WorkSheetEditV : UserControl
    {
        public WorkSheetEditV(Velvolor.MRP.Applications.WorkSheetEditVM vm)
        {
            InitializeComponent();
            // The view model passed to the constructor becomes the binding source for the XAML.
            this.DataContext = vm;
        }
    }
}
