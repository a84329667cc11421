/*
 * Code-behind for the invoice edit footer that, once loaded, collapses its tab control when every
 * tab item is collapsed, or otherwise selects the first visible tab.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GarbeZo.Common;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for InvoiceEditFooterV.xaml
    /// </summary>
    public partial class InvoiceEditFooterV 
    {
        public InvoiceEditFooterV()
        {
            InitializeComponent();
        }

        private void InvoiceEditFooterV_Loaded(object sender, RoutedEventArgs e)
        {
            // All is also true when there are no TabItem children, so an empty tab control is
            // collapsed too; Hidden items count as neither collapsed nor visible.
            if (tab.Items.OfType<TabItem>().All(x => x.Visibility == System.Windows.Visibility.Collapsed))
            {
                tab.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (tab.Items.OfType<TabItem>().Where(x => x.Visibility == System.Windows.Visibility.Visible).Any())
            {
                tab.SelectedItem = tab.Items.OfType<TabItem>().Where(x => x.Visibility == System.Windows.Visibility.Visible).First();
            }
        }
    }
}
