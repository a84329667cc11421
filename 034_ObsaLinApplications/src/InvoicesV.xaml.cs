/*
 * Code-behind for the invoices view: it builds the XAML content and binds it to the injected view
 * model.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class InvoicesV : UserControl
    {
        public InvoicesV(InvoicesVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
