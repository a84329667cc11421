/*
 * Shows a count, and optionally a sum and an average, of the items in the default collection view
 * of the Target DataGrid's ItemsSource. On load, it subscribes to the view model's
 * CollectionChanged and to the view's CollectionChanged, and every notification recomputes the
 * panel through updatePanel. When the view model signals, the handler moves its subscription from
 * the stored view to the freshly fetched default view. The sum reads each item's value along
 * SummaryBinding's path and uses its StringFormat.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.ComponentModel;
using Grassland.Declarative;
using System.Collections.Specialized;

namespace Grassland.Applications
{
    /// <summary>
    /// CollectionSummaryBarV.xaml 的交互逻辑
    /// </summary>
    public partial class CollectionSummaryBarV : UserControl
    {
        /// <summary>
        /// Holds the view from the last getter call, so the handler can later be detached from that
        /// view.
        /// </summary>
        private ICollectionView itemCollectionView;

        public CollectionSummaryBarV()
        {
            InitializeComponent();
            this.Loaded += CollectionSummaryBarV_Loaded;
        }

        void CollectionSummaryBarV_Loaded(object sender, RoutedEventArgs e)
        {
            // If any of these is missing at load, no handlers are attached and the panel stays
            // unchanged.
            if (this.ItemCollectionView == null || this.Target == null || this.Target.DataContext == null ||
                !(this.Target.DataContext is GrasslandCollectionVM))
            {
                return;
            }
            (this.Target.DataContext as GrasslandCollectionVM).CollectionChanged += CollectionSummaryBarV_CollectionChanged;
            this.ItemCollectionView.CollectionChanged += ItemCollectionView_CollectionChanged;
            this.updatePanel();
        }

        void CollectionSummaryBarV_CollectionChanged()
        {
            // This reads the stored field, the old view, before the property getter replaces it
            // with the current view. Removing first keeps a single subscription when both views
            // are the same.
            this.itemCollectionView.CollectionChanged -= ItemCollectionView_CollectionChanged;
            this.ItemCollectionView.CollectionChanged += ItemCollectionView_CollectionChanged;
            this.updatePanel();
        }

        public bool ShowAverage { get; set; }

        public ICollectionView ItemCollectionView
        {
            get
            {
                // Every read fetches the default view again, so the field follows changes to
                // ItemsSource. With no Target, the last stored view is returned.
                if (this.Target != null)
                    this.itemCollectionView = CollectionViewSource.GetDefaultView(this.Target.ItemsSource);
                    return this.itemCollectionView;
            }
        }

        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(DataGrid), typeof(CollectionSummaryBarV),
            new UIPropertyMetadata(null));

        public DataGrid Target
        {
            get { return (DataGrid)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        public Binding SummaryBinding { get; set; }

        private void ItemCollectionView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.updatePanel();
        }

        private void updatePanel()
        {
            if (this.ItemCollectionView == null)
                return;
            // The count comes from enumerating the view, so it includes every item the view
            // yields, even those whose summary value is null.
            int recordCount = this.ItemCollectionView.OfType<object>().Count();
            this.tbcount.Text = recordCount > 0 ? string.Format("{0} Item(s)", recordCount) : "No item";
            // Without a SummaryBinding, only the count is shown.
            if (this.SummaryBinding == null)
            {
                this.stpSum.Visibility = Visibility.Collapsed;
                this.stpAve.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                this.stpSum.Visibility = Visibility.Visible;
                if (this.ShowAverage)
                    this.stpAve.Visibility = Visibility.Visible;
                else
                    this.stpAve.Visibility = Visibility.Collapsed;
            }
            // Example: values 10, null and 5 give sum 15, count 3 and average 5.
            decimal sum = 0;
            object value;
            // Items whose value resolves to null add zero; all other values are converted to decimal.
            foreach (object item in this.ItemCollectionView)
            {
                var propertyPath = PropertyHelper.GetPropertyPath(item, this.SummaryBinding.Path.Path);
                value = PropertyHelper.RetrieveValueFromPropertyPath(propertyPath, item);
                sum += value != null ? Convert.ToDecimal(value) : 0;
            }
            this.tbSum.Text = sum.ToString(this.SummaryBinding.StringFormat);
            // An empty view shows "-" instead of dividing by zero.
            if (recordCount > 0)
                this.tbAve.Text = (sum / recordCount).ToString(this.SummaryBinding.StringFormat);
            else this.tbAve.Text = "-";
        }


    }
}
