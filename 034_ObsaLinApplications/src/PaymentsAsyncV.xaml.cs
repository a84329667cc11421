/*
 * Code-behind for the payments list view. Its bindings are served by the PaymentsAsyncVM received
 * in the constructor.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for PaymentsAsyncV.xaml
    /// </summary>
    public partial class PaymentsAsyncV : UserControl
    {
        /// <summary>
        /// The view model comes in through the constructor and becomes the DataContext, so bindings
        /// in the XAML resolve against it.
        /// </summary>
        public PaymentsAsyncV(PaymentsAsyncVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }
    }
}
