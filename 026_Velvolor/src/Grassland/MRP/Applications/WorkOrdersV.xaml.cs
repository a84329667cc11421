/*
 * Code-behind for the work order list: loads the XAML content, then binds it to the injected
 * WorkOrdersVM through DataContext.
 */
using Grassland.Infrastructure;
using Grassland.Enterprise.Applications;
using Grassland.Applications;

namespace Grassland.MRP.Applications
{
    /// <summary>
    /// Interaction logic for WorkOrdersV.xaml
    /// </summary>
    public partial class WorkOrdersV : CollectionVBase
    {
        public WorkOrdersV(WorkOrdersVM vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
