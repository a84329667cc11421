/*
 * Code-behind for a report-request view; the constructor receives the view model and sets it as
 * the binding context once the XAML has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for GenericSalesSummaryReportGeneratorV.xaml
    /// </summary>
    public partial class GenericSalesSummaryReportGeneratorV : UserControl
    {
        public GenericSalesSummaryReportGeneratorV(GenericSalesSummaryReportGeneratorVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }        
    }
}
