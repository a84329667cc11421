/*
 * Builds a WPF list screen in code: a data grid, a top bar, a bottom bar and a popup are placed in
 * a DockPanel, and their bindings resolve against the DataContext this view inherits. The popup
 * follows the first selected row: it is re-anchored on selection and on resize, can be dragged,
 * and is closed when the main window is deactivated or minimized. Prism navigation attaches those
 * window handlers on arrival and detaches them on departure, using the injected Unity container,
 * so Container must be set before navigation. RowDetailTemplate is forwarded to the grid.
 */
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Grassland.Applications
{
    public class ListV : UserControl, INavigationAware
    {
        /// <summary>
        /// Shared by the resize, selection, drag and window handlers, which all open, close or
        /// reposition this one popup.
        /// </summary>
        DataGridPopUpTool popup;
        GrasslandDataGrid grasslandDataGrid;
        ListTopBarV listTopBar;

        public ListV()
        {

            grasslandDataGrid = new GrasslandDataGrid();

            //---------- General rule for data bindings ----------//
            // DataContext will be inherited from DataContext of its parent control or window.            

            //--------------------------
            // ==> Data Grid Properties
            //--------------------------
            BindingOperations.SetBinding(grasslandDataGrid, DataGrid.RowHeaderWidthProperty, new Binding("RowHeaderWidth"));
            BindingOperations.SetBinding(grasslandDataGrid, GrasslandDataGrid.ColumnCollectionProperty, new Binding("ColumnCollection"));
            BindingOperations.SetBinding(grasslandDataGrid, DataGrid.ItemsSourceProperty, new Binding("Items"));


            //--------------------
            // ==> Command: Click
            //-------------------- 
            BindingOperations.SetBinding(grasslandDataGrid, Selected.CommandProperty, new Binding("SelectCommand"));

            //------------------------------
            // ==> Command: MultiClick
            // select multiple rows
            //------------------------------
            BindingOperations.SetBinding(grasslandDataGrid, MultiSelected.CommandProperty, new Binding("MultiSelectCommand"));

            //---------------------------
            // ==> Command: DoubleClick
            //---------------------------
            BindingOperations.SetBinding(grasslandDataGrid, SelectedDoubleClick.CommandProperty, new Binding("DecideCommand"));

            //------------------
            // ==> Busy
            //------------------
            BindingOperations.SetBinding(grasslandDataGrid, GrasslandDataGrid.IsInProgressProperty, new Binding("Paginator.Busy"));
            

            //------------------------
            // ==> List Top Bar with AutoCompletion
            //------------------------
            listTopBar = new ListTopBarV();
            // The top bar acts on this grid, while its own DataContext is the ListTopBar member of
            // this view's DataContext.
            listTopBar.TargetDataGrid = grasslandDataGrid;
            BindingOperations.SetBinding(listTopBar, FrameworkElement.DataContextProperty, new Binding("ListTopBar"));
            DockPanel.SetDock(listTopBar, Dock.Top);

            //------------------------
            // ==> ListBottomBar         
            //------------------------
            var listBottomBar = new ListBottomBarV();
            DockPanel.SetDock(listBottomBar, Dock.Bottom);


            //----------------------
            // ==> PopUp
            //----------------------
            popup = new DataGridPopUpTool();
            // The popup is given the same grid as its target, and its move handle is wired below
            // so dragging shifts its offsets.
            popup.TargetDataGrid = grasslandDataGrid;

            popup.MoveHandler.DragDelta += MoveHandler_DragDelta;
            popup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            


            //reconstruction of dockpanel
            var dockPanel = new DockPanel();
            dockPanel.Children.Add(listTopBar);
            dockPanel.Children.Add(listBottomBar);
            dockPanel.Children.Add(popup);
            // The grid is added last because a DockPanel by default stretches its last child over
            // the space the docked bars leave.
            dockPanel.Children.Add(grasslandDataGrid);
            this.Content = dockPanel;


            grasslandDataGrid.SelectionChanged += grid_SelectionChanged;

            // copying a row only keeps the content of the current cell's column
                                    
            grasslandDataGrid.CopyingRowClipboardContent += grasslandDataGrid_CopyingRowClipboardContent;
           

            SizeChanged += ListV_SizeChanged;

        }

        /// <summary>
        /// Cuts each copied row down to the cell in the current cell's column. For example, with
        /// columns A, B and C and the current cell in B, [A, B, C] becomes [B]. With no current
        /// column the row is copied whole.
        /// </summary>
        private void grasslandDataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            var cellInfo = grasslandDataGrid.CurrentCell;

            if (cellInfo.Column == null)
            {
                return;
            }

            var clipboardCellContent = e.ClipboardRowContent[grasslandDataGrid.CurrentCell.Column.DisplayIndex];
            e.ClipboardRowContent.Clear();
            e.ClipboardRowContent.Add(clipboardCellContent);
        }

        /// <summary>
        /// On resize, if any row is selected, the popup closes when the new height is under 180 or
        /// NaN. Otherwise it is re-anchored to the container of the first selected item, at offsets
        /// 10 down and 20 right.
        /// </summary>
        private void ListV_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (grasslandDataGrid.SelectedItems.Count > 0)
            {                
                // hide popup if RowDetails are hidden due to size
                if (e.NewSize.Height < 180 || double.IsNaN(e.NewSize.Height))
                {
                    popup.IsOpen = false;
                    return;
                }

                var dataGridRow = grasslandDataGrid.SelectedItems.OfType<object>().First();
                var content = grasslandDataGrid.ItemContainerGenerator.ContainerFromItem(dataGridRow) as UIElement;

                popup.PlacementTarget = content;
                popup.IsOpen = true;
                popup.VerticalOffset = 10;
                popup.HorizontalOffset = 20;
            }
            
        }

        #region popup

        // make popup moveable with dragdelta handler
        bool moveDone = false;
        /// <summary>
        /// Adds each drag step to the popup offsets. moveDone is set to true here and is not reset
        /// anywhere in this class.
        /// </summary>
        private void MoveHandler_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            popup.HorizontalOffset += e.HorizontalChange;
            popup.VerticalOffset += e.VerticalChange;
            // one click selection updates popup position
            // to prevent selection update from resetting
            // popup HorizontalOffset and VerticalOffset.
            moveDone = true;
        }

        /// <summary>
        /// Only AddedItems drive placement. If the event adds nothing, as when a row is only
        /// deselected, the popup is closed unless it was dragged earlier, in which case it stays
        /// open where it is.
        /// </summary>
        private void grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!moveDone)
            {
                popup.IsOpen = false;                
            }
            
            var dataGridSelectedItems = e.AddedItems.OfType<object>().ToList();

            if (!dataGridSelectedItems.Any())
            {
                return;
            }
            
            var firstSelectedRow = dataGridSelectedItems.First();
            var dataGridCellInfo =
                    grasslandDataGrid.ItemContainerGenerator.ContainerFromItem(firstSelectedRow);

            // The popup is closed before its target changes and is then reopened at the new row
            // with fresh offsets, which overrides any earlier drag position.
            popup.IsOpen = false;

            // The popup stays closed when the row has no generated container.
            if (dataGridCellInfo != null)
            {
                popup.PlacementTarget = dataGridCellInfo as UIElement;

                popup.IsOpen = true;
                popup.VerticalOffset = 10;
                popup.HorizontalOffset = 20;
            }

        }

        #endregion

        #region IRegionAware

        /// <summary>
        /// Returning true makes navigation reuse this instance, not create a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Removes the three handlers that OnNavigatedTo adds. It depends on a Window registered
        /// under the name "MainWindow" in Container.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            if (navigationContext != null)
            {
                var mainWin = Container.Resolve<System.Windows.Window>("MainWindow");
                mainWin.Deactivated -= mainWin_Deactivated;
                mainWin.StateChanged -= mainWin_StateChanged;
                mainWin.Activated -= mainWin_Activated;
            }
        }

        /// <summary>
        /// Hooks main window events so the popup does not float over other windows or over a
        /// minimized window.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext != null)
            {
                var mainWin = Container.Resolve<System.Windows.Window>("MainWindow");
                mainWin.Deactivated += mainWin_Deactivated;
                mainWin.StateChanged += mainWin_StateChanged;
                mainWin.Activated += mainWin_Activated;
            }
        }


        /// <summary>
        /// The popup is closed only when the window is minimized while IsActive is still true.
        /// </summary>
        private void mainWin_StateChanged(object sender, EventArgs e)
        {
            var mainWin = sender as System.Windows.Window;
            if (mainWin.IsActive && mainWin.WindowState == System.Windows.WindowState.Minimized)
            {
                popup.IsOpen = false;
            }
        }

        private void mainWin_Deactivated(object sender, EventArgs e)
        {
            popup.IsOpen = false;            
        }

        /// <summary>
        /// Activation never reopens the popup, it only closes it. Height is the assigned height,
        /// which is NaN unless set, so in that case the popup closes whenever rows are selected.
        /// </summary>
        private void mainWin_Activated(object sender, EventArgs e)
        {
            if (grasslandDataGrid.SelectedItems.Count > 0)
            {
                if (this.Height < 180 || double.IsNaN(this.Height))
                {
                    popup.IsOpen = false;                    
                }
            }
        }
        #endregion

        /// <summary>
        /// Filled by Unity property injection. It stays null unless the view is built up through
        /// the container, and the navigation methods need it.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        #region Properties
        // lists' property

        private System.Windows.DataTemplate rowDetailTemplate;
        /// <summary>
        /// The setter passes the template on to the grid, which the constructor always creates
        /// first, so a value set after construction reaches it.
        /// </summary>
        public System.Windows.DataTemplate RowDetailTemplate
        {
            get
            {
                return rowDetailTemplate;
            }
            set
            {
                rowDetailTemplate = value;
                if (grasslandDataGrid != null)
                {
                    grasslandDataGrid.RowDetailsTemplate = rowDetailTemplate;
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Adds no members and behaves exactly like ListV under its own type name.
    /// </summary>
    public class DocumentTemplateListV : ListV
    {

    }
    

}
