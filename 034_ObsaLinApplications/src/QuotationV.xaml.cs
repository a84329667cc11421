/*
 * Shows a quotation bound to its QuotationVM. On load, it hides the tab control when every tab is
 * collapsed and otherwise selects the first visible tab. It also handles mouse-wheel scrolling
 * itself.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class QuotationV : UserControl
    {
        public QuotationV(QuotationVM vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;

            this.Loaded += QuotationV_Loaded;
        }

        private void QuotationV_Loaded(object sender, RoutedEventArgs e)
        {
            // All is true for an empty item list, so a control with no tabs is hidden. If the tabs
            // are only Hidden or Collapsed, neither branch runs.
            if (tab.Items.OfType<TabItem>().All(x => x.Visibility == Visibility.Collapsed))
            {
                tab.Visibility = Visibility.Collapsed;
            }
            else if (tab.Items.OfType<TabItem>().Where(x => x.Visibility == Visibility.Visible).Any())
            {
                tab.SelectedItem = tab.Items.OfType<TabItem>().Where(x => x.Visibility == Visibility.Visible).First();
            }
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            var sv = (ScrollViewer)sender;
            // A negative Delta (wheel turned back) adds to the offset and scrolls down. Handled
            // stops the default wheel scroll from running as well.
            sv.ScrollToVerticalOffset(sv.VerticalOffset - (e.Delta));
            e.Handled = true;
        }
    }
}
