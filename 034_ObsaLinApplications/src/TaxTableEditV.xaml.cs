/*
 * Builds the tax table editor's XAML controls and makes the given view model their binding source.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class TaxTableEditV : UserControl
    {
        public TaxTableEditV(TaxTableEditVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
