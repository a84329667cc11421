/*
 * A DataGrid base for collection views that wires itself to a view model by binding names and lets
 * the template's search and collection toolbars be hidden.
 */
using Grassland.Applications;
using Grassland.Infrastructure;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    public class CollectionVBase : DataGrid
    {
        private SearchToolbar searchToolBar;
        private CollectionToolbar collectionToolBar;

        public bool EnableSearch { get; set; }

        public bool EnableCollectionBar { get; set; }

        static CollectionVBase()
        {
            // Makes the control look up a style keyed by CollectionVBase instead of DataGrid's
            // default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CollectionVBase), new FrameworkPropertyMetadata(typeof(CollectionVBase)));
        }

        /// <summary>
        /// Bindings are made by path on the DataContext, so any view model used here needs Items,
        /// SelectCommand and DecideCommand.
        /// </summary>
        public CollectionVBase()
        {
            //ItemsSource
            this.SetBinding(ItemsControl.ItemsSourceProperty, "Items");
            //SelectCommand
            this.SetBinding(Selected.CommandProperty, "SelectCommand");
            //DoubleClick
            this.SetBinding(SelectedDoubleClick.CommandProperty, "DecideCommand");

            EnableSearch = true;
            EnableCollectionBar = true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.searchToolBar = base.Template.FindName("PART_SeachToolBar", this) as SearchToolbar;
            this.collectionToolBar = base.Template.FindName("PART_CollectionToolBar", this) as CollectionToolbar;

            // The flags are read only here, so they must be set before the template is applied. A
            // missing template part is ignored.
            if (!EnableSearch && searchToolBar != null)
                searchToolBar.Visibility = System.Windows.Visibility.Collapsed;
            if (!EnableCollectionBar && collectionToolBar != null)
                collectionToolBar.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
