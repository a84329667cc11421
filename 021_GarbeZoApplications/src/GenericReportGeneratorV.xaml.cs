/*
 * Hosts the report generator form and binds the injected view model once the XAML components have
 * loaded.
 */
namespace GarbeZo.Applications
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class GenericReportGeneratorV : UserControl
    {
        public GenericReportGeneratorV(GenericReportGeneratorVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
