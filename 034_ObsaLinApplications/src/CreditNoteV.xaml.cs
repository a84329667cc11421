/*
 * Code-behind for the credit note view. It takes its view model as data context. When the view
 * loads, it hides the whole tab control if every tab is collapsed, or otherwise selects the first
 * visible tab.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public partial class CreditNoteV
    {
        public CreditNoteV(CreditNoteVM vm)
        {
            InitializeComponent();

            DataContext = vm;
            Loaded += CreditNoteV_Loaded;
        }

        void CreditNoteV_Loaded(object sender, RoutedEventArgs e)
        {
            if (tab.Items.OfType<TabItem>().All(x => x.Visibility == Visibility.Collapsed))
            {
                tab.Visibility = Visibility.Collapsed;
                return;
            }
            // Only TabItem entries are counted, so another kind of item never gets selected.
            if (tab.Items.OfType<TabItem>().Where(x => x.Visibility == Visibility.Visible).Any())
                tab.SelectedItem = tab.Items.OfType<TabItem>().Where(x => x.Visibility == Visibility.Visible).First();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer)sender;
            // Scrolls by the raw wheel delta, so offset 300 with delta -120 moves to 420. Marking
            // the event handled stops the default scroll step from also applying.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
