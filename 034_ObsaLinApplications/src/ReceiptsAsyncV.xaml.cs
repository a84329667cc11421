/*
 * Code-behind for the receipt list view. It binds to a PaymentsAsyncVM.
 */
using Grassland.Applications;
using System.Windows;

namespace ObsaLin.Applications
{
    public partial class ReceiptsAsyncV
    {
        public ReceiptsAsyncV(PaymentsAsyncVM vm)
        {
            InitializeComponent();

            DataContext = vm;
        }
    }
}
