/*
 * Code-behind for the transfer view; it takes its view model through the constructor and uses it
 * as DataContext.
 */
using System.Windows.Controls;

namespace FileOrganizer.Applications
{
    /// <summary>
    /// Interaction logic for TransferModeV.xaml
    /// </summary>
    public partial class TransferModeV : UserControl
    {

        public TransferModeV(TransferModeVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
