/*
 * Provides a search toolbar that filters the rows of the DataGrid assigned to Target, using the
 * grid's GrasslandCollectionVM. Every refresh path reads ItemCollectionView, whose getter fetches
 * the grid's default collection view, installs the view model's Filter and refreshes nothing
 * itself. The search text, the search-in selection, the date range and the view model's
 * CollectionChanged event each re-run that filter. Target must be set before Loaded, since the
 * control's setup happens there.
 */
using Grassland.Infrastructure;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;

namespace Grassland.Applications
{
    /// <summary>
    /// SearchToolbar.xaml 的交互逻辑
    /// </summary>
    public partial class SearchToolbar : UserControl
    {


        /// <summary>
        /// Cached view, returned unchanged when Target has no GrasslandCollectionVM, so it may stay
        /// null.
        /// </summary>
        private ICollectionView itemCollectionView;

        public SearchToolbar()
        {
            InitializeComponent();
            Loaded += SearchToobar_Loaded;
            txtSearch.KeyUp += txtSearch_KeyUp;
        }

        void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Pressing Enter moves focus from the search box to the first remaining row.
                if (Target != null && Target.Items.Count > 0)
                {
                    Target.SelectedIndex = 0;
                    Target.SelectedItem = Target.Items[0];
                    Target.ScrollIntoView(Target.Items[0]);

                    // ContainerFromItem returns null while the row is not yet generated, so focus
                    // is only moved when a container exists.
                    DataGridRow row = (DataGridRow)Target.ItemContainerGenerator.ContainerFromItem(Target.Items[0]);
                    if (row != null)
                        row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }

        void SearchToobar_RefreshView()
        {
            if (ItemCollectionView != null)
                ItemCollectionView.Refresh();
        }

        
        /// <summary>
        /// Each read re-fetches the default view and reassigns Filter, and also sets this control's
        /// DataContext to the view model, which btnRefresh_Click relies on.
        /// </summary>
        public ICollectionView ItemCollectionView
        {
            get
            {
                if (Target != null && Target.DataContext is GrasslandCollectionVM)
                {

                    GrasslandCollectionVM vm = (Target.DataContext as GrasslandCollectionVM);

                    this.DataContext = vm;
                    itemCollectionView = CollectionViewSource.GetDefaultView(Target.ItemsSource);
                    if (itemCollectionView != null)
                    {
                        itemCollectionView.Filter = vm.Filter;
                    }

                }

                return itemCollectionView;
            }
        }

        /// <summary>
        /// No change callback is registered, so assigning Target after Loaded does not rewire the
        /// CollectionChanged subscription.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(DataGrid), typeof(SearchToolbar), new UIPropertyMetadata(null));

        public DataGrid Target
        {
            get { return (DataGrid)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }


        private void SearchToobar_Loaded(object sender, RoutedEventArgs e)
        {
            cmbSearch.SelectedIndex = 0;
            txtSearch.Focus();
            if (ItemCollectionView != null)
            {
                ItemCollectionView.Refresh();
            }

            if (Target != null && Target.DataContext is GrasslandCollectionVM)
            {
                // With no Filters the search panel is collapsed.
                if ((Target.DataContext as GrasslandCollectionVM).Filters == null)
                {
                    stpSearch.Visibility = Visibility.Collapsed;
                }

                (Target.DataContext as GrasslandCollectionVM).CollectionChanged -= SearchToobar_RefreshView;
                (Target.DataContext as GrasslandCollectionVM).CollectionChanged += SearchToobar_RefreshView;

                // Only the presence of a ShowDateRangeFilter property is checked, not its value;
                // Hidden keeps the panel's layout space.
                PropertyInfo pi = Target.DataContext.GetType().GetProperty("ShowDateRangeFilter");
                if (pi == null)
                {
                    stpDateFilter.Visibility = Visibility.Hidden;
                }
            }

        }


        private void Search(object sender, TextChangedEventArgs e)
        {
            // Refreshing re-runs the view model's filter over every item so the new text takes
            // effect.
            if (ItemCollectionView != null)
            {
                ItemCollectionView.Refresh();
            }
        }

        private void SearchIn(object sender, SelectionChangedEventArgs e)
        {
            if (ItemCollectionView != null)
            {
                ItemCollectionView.Refresh();
            }
        }

        private void SearhTextGotFocus(object sender, RoutedEventArgs e)
        {
            txtSearch.SelectAll();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // The view model normally reaches DataContext through ItemCollectionView's getter; any
            // other DataContext makes the click do nothing.
            GrasslandCollectionVM vm = DataContext as GrasslandCollectionVM;
            if (vm != null)
            {
                vm.Refresh();
            }
        }

        private void DateTimeFilterV_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Tuple<DateTime?, DateTime?>> e)
        {

            if (ItemCollectionView != null)
            {
                ItemCollectionView.Refresh();
            }
        }
    }
}
