/*
 * Code-behind for a search bar. Pressing Return copies the text box into the
 * GrasslandAsyncCollectionVM's QueryText and runs the refresh button's command. On load, it
 * selects the first search option and hides the date filter panel when the data context's type
 * lacks a ShowDateRangeFilter property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;

namespace Grassland.Applications
{
    /// <summary>
    /// AsyncSearchV.xaml 的交互逻辑
    /// </summary>
    public partial class AsyncSearchV : UserControl
    {
        public AsyncSearchV()
        {
            InitializeComponent();
            this.Loaded += AsyncSearchV_Loaded;
            this.txtSearch.KeyUp += txtSearch_KeyUp;
        }

        void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                // The key press is ignored unless the refresh button has a command and the data
                // context is a GrasslandAsyncCollectionVM.
                if (this.btnRefresh.Command != null && this.DataContext != null &&
                    this.DataContext is GrasslandAsyncCollectionVM)
                {
                    (this.DataContext as GrasslandAsyncCollectionVM).QueryText = this.txtSearch.Text;
                    // QueryText is set before the command runs, so the command sees the new text.
                    this.btnRefresh.Command.Execute(null);
                }
            }
        }

        void AsyncSearchV_Loaded(object sender, RoutedEventArgs e)
        {
            this.cmbSearch.SelectedIndex = 0;

            if(this.DataContext is GrasslandAsyncCollectionVM){
                // Only whether a public property with this name exists is checked; its value is
                // never read.
                PropertyInfo prop = this.DataContext.GetType().GetProperty("ShowDateRangeFilter");
                if(prop==null)this.stpDateFilter.Visibility = Visibility.Collapsed;
            }
        }
    }
}
