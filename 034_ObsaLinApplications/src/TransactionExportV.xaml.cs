/*
 * Builds the transaction export screen's XAML controls and binds them to the given view model.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class TransactionExportV : UserControl
    {
        public TransactionExportV(TransactionExportVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
