/*
 * A DataGrid that, outside the designer, binds its rows and two attached commands to the
 * DataContext's Items, SelectCommand and DecideCommand, and lets its search and collection
 * template toolbars be hidden. The two flags are read only in OnApplyTemplate, so they must be set
 * before the template is applied.
 */
using Grassland.Infrastructure;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Applications
{
    public class AsyncCollectionVBase : DataGrid
    {
        #region Public Properties

        public bool EnableSearch { get; set; }
        public bool EnableCollectionBar { get; set; }

        #endregion Public Properties

        #region Private Fields

        private AsyncSearchV searchToolBar;
        private AsyncCollectionV collectionToolBar;

        #endregion Private Fields

        #region Public Constructors

        public AsyncCollectionVBase()
        {
            // In design mode there is no view model to bind against, so the bindings are skipped.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                SetBinding(ItemsSourceProperty, "Items");
                SetBinding(Selected.CommandProperty, "SelectCommand");
                SetBinding(SelectedDoubleClick.CommandProperty, "DecideCommand");
            }
            EnableCollectionBar = true;
            EnableSearch = true;
        }

        static AsyncCollectionVBase()
        {
            // Makes the theme look up a style keyed by this type, which is expected to supply the
            // toolbar parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AsyncCollectionVBase), new FrameworkPropertyMetadata
            (typeof(AsyncCollectionVBase)));
        }

        #endregion Public Constructors

        #region Public Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            searchToolBar = this.Template.FindName("PART_SeachToolBar", this) as AsyncSearchV;
            collectionToolBar = this.Template.FindName("PART_CollectionToolBar", this) as AsyncCollectionV;
            // A missing part or a part of another type comes back null and is left alone, and a
            // true flag never makes a collapsed bar visible again.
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
