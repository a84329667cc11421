/*
 * Shows a CreditNoteVM and scrolls its ScrollViewer by the mouse wheel itself, marking the event
 * handled so inner controls do not also scroll.
 */
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for SalesProtectionV.xaml
    /// </summary>
    public partial class SalesProtectionV : UserControl
    {
        public SalesProtectionV(CreditNoteVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            ScrollViewer scroll = (ScrollViewer)sender;
            // A wheel rolled away gives a positive Delta, so subtracting it scrolls up, by 120 for
            // one notch.
            scroll.ScrollToVerticalOffset(scroll.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
