/*
 * A user control that loads its XAML and binds to the view model passed in.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for InvoiceListReportV.xaml
    /// </summary>
    public partial class InvoiceListReportV : UserControl
    {
        public InvoiceListReportV(InvoiceListReportVM vm)
        {
            InitializeComponent();
            // This is set after InitializeComponent, so the bindings resolve against the injected
            // view model.
            DataContext = vm;
        }
    }
}
