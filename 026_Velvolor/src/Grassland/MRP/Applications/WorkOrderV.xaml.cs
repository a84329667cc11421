/*
 * WPF control that shows a work order, binding the injected view model as its DataContext.
 */
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Interaction logic for WorkOrderV.xaml
    /// </summary>
    public partial class WorkOrderV : UserControl
    {
        public WorkOrderV(WorkOrderVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
