/*
 * Code-behind for the customer invoice view: it builds the XAML content and binds it to the
 * supplied view model.
 */
namespace ObsaLin.Applications
{
    using System.Windows.Controls;

    public partial class InvoiceforCustomerV : UserControl
    {
        public InvoiceforCustomerV(InvoiceforCustomerVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
