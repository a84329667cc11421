/*
 * Builds the view's controls, then binds them to the given view model.
 */
using System.Windows.Controls;
using Grassland.Enterprise.Applications;

namespace ObsaLin.Applications
{
    public partial class BusinessDynamicReportV : UserControl
    {
        public BusinessDynamicReportV(BusinessDynamicReportVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
