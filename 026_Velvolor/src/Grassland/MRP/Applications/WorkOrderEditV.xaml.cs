/*
 * WPF control for editing a work order: the constructor loads its XAML content and then binds the
 * injected view model through DataContext.
 */
using Grassland.Infrastructure;
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Interaction logic for WorkOrderEditV.xaml
    /// </summary>
    public partial class WorkOrderEditV : UserControl
    {
        public WorkOrderEditV(WorkOrderEditVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
