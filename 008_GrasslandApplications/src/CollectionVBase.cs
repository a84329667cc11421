/*
 * The same toolbar-hiding DataGrid as the async variant, but with SearchToolbar and
 * CollectionToolbar parts, and its bindings are set even in design mode.
 */
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Applications
{
    public class CollectionVBase : DataGrid
    {
        #region Public Properties

        public bool EnableSearch { get; set; }
        public bool EnableCollectionBar { get; set; }

        #endregion Public Properties

        #region Private Fields

        private SearchToolbar searchToolBar;
        private CollectionToolbar collectionToolBar;

        #endregion Private Fields

        #region Public Constructors

        static CollectionVBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CollectionVBase), new FrameworkPropertyMetadata
            (typeof(CollectionVBase)));
        }

        public CollectionVBase()
        {
            // Paths resolve against the inherited DataContext, so the view model is expected to
            // expose Items, SelectCommand and DecideCommand; a missing property only leaves that
            // binding empty.
            SetBinding(ItemsSourceProperty, "Items");
            SetBinding(Grassland.Infrastructure.Selected.CommandProperty, "SelectCommand");
            SetBinding(Grassland.Infrastructure.SelectedDoubleClick.CommandProperty, "DecideCommand");
            EnableSearch = true;
            EnableCollectionBar = true;
        }

        #endregion Public Constructors

        #region Public Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The part names must match the template's spelling exactly, and a missing or
            // differently typed part leaves that bar untouched.
            searchToolBar = this.Template.FindName("PART_SeachToolBar", this) as SearchToolbar;
            collectionToolBar = this.Template.FindName("PART_CollectionToolBar", this) as CollectionToolbar;
            // Flags changed after this call have no effect until the template is applied again.
            if (!EnableSearch && null != searchToolBar)
            {
                searchToolBar.Visibility = Visibility.Collapsed;
            }
            if (!EnableCollectionBar && null != collectionToolBar)
            {
                collectionToolBar.Visibility = Visibility.Collapsed;
            }
        }

        #endregion Public Methods
    }
}
