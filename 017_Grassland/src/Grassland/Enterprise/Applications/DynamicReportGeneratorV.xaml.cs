using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Edits and tests a user-defined report query; the edit view of BusinessDynamicReportsV.
    /// </summary>
    public partial class DynamicReportGeneratorV : UserControl
    {
        public DynamicReportGeneratorV(DynamicReportGeneratorVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
