/*
 * Code-behind for the asynchronous invoices view: it builds the XAML content, then uses the
 * injected view model as the binding source for all of it.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for InvoicesAsyncV.xaml
    /// </summary>
    public partial class InvoicesAsyncV : UserControl
    {
        public InvoicesAsyncV(InvoicesAsyncVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
