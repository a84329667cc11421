/*
 * Shows the summary slip generator screen: builds its XAML controls, then binds them to the given
 * view model.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class SummarySlipGeneratorV : UserControl
    {
        public SummarySlipGeneratorV(SummarySlipGeneratorVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
