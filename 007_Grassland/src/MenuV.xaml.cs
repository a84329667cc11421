/*
 * Code-behind for the menu's outlook bar. It collapses or shows the bar in response to aggregator
 * events and opens hyperlinks externally. It also filters the menu live as the search text
 * changes. findElement first resets every section and tree filter, then marks matching sections
 * with the Tag "Filter". DrillDown walks each StandardMenu tree recursively to decide which items
 * stay visible. FindVisualChildren supplies the tree views that are in the visual tree at that
 * moment.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Navigation;
using Grassland.Infrastructure;

namespace Grassland
{
    public partial class MenuV
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventAggregator"></param>
        public MenuV(Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator)
        {
            InitializeComponent();

            // Both subscriptions are made in the constructor, so the bar reacts to events from the
            // moment the view is built.
            eventAggregator.GetEvent<Grassland.Infrastructure.Navigation.ToggleFocusViewEvent>().Subscribe(ToggleFocus);
            eventAggregator.GetEvent<Grassland.Infrastructure.Event.OutlookBarShowEvent>().Subscribe(OutlookBarShow);
        }

        /// <summary>
        /// Toggle Focus
        /// </summary>
        /// <param name="obj"></param>
        private void ToggleFocus(object obj)
        {
            // This flips the state, so two focus events in a row restore the original layout.
            this.outlookbar.Collapsed = !this.outlookbar.Collapsed;
        }

        /// <summary>
        /// Outlookbar Show
        /// </summary>
        /// <param name="show"></param>
        private void OutlookBarShow(bool show)
        {
            this.outlookbar.Collapsed = !show;
        }

        /// <summary>
        /// Hyperlink Request Navigation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The URL is handed to the operating system's default handler, and marking the event
            // handled stops in-frame navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
        
        /// <summary>
        /// Event Handler - TextChanged()
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {     
            // The menu is re-filtered on every keystroke.
            findElement((sender as System.Windows.Controls.TextBox).Text);
        }

        /// <summary>
        /// Filter to find element
        /// </summary>
        /// <param name="filterText"></param>
        private void findElement(string filterText)
        {
            // The reset comes first: every section is visible again, and each tree's filter uses
            // the empty string. Since Contains("") is true, every non-hidden item passes.
            this.outlookbar.Sections.Filter = x => true;
            var treeViews = FindVisualChildren<System.Windows.Controls.TreeView>(this.outlookbar);

            treeViews.ForEach(treeView =>
            {
                Grassland.Applications.MenuItemVM item = treeView.DataContext as Grassland.Applications.MenuItemVM;
                if (item != null  && item.ItemsView != null)
                {
                    item.ItemsView.Filter = menuItem=>DrillDown(menuItem as Applications.StandardMenu, string.Empty);
                }
            });

            // An empty search collapses all sections and sets Tag to 0. The sections filter was
            // just reset to show everything, so all sections stay visible.
            if (string.IsNullOrEmpty(filterText))
            {
                this.outlookbar.Sections.OfType<MenuSection>().ToList().ForEach(x =>
                {
                    x.IsExpanded = false;
                    x.Tag = 0;
                });
            }
            else if (treeViews.Count == 0)
            {
                this.outlookbar.Sections.OfType<MenuSection>().ToList().ForEach(x =>
                {
                    ((System.Windows.Controls.Expander)x).IsExpanded = true;
                    x.Tag = "Filter";
                });
            }
            else
            {
                this.outlookbar.Sections.OfType<MenuSection>().ToList()
                    .ForEach(x =>
                    {
                        // The header match is case-insensitive, so "use" matches a section titled
                        // "Users". A header match keeps the whole section without filtering its
                        // items.
                        if (x.HeaderText.ToLowerInvariant().Contains(filterText.ToLowerInvariant()))
                        {
                            x.Tag = "Filter";
                            ((System.Windows.Controls.Expander)x).IsExpanded = true;
                        }
                        else
                        {
                            var sectionTreeViews = FindVisualChildren<System.Windows.Controls.TreeView>(x);
                            var hasItems = false;
                            sectionTreeViews.ForEach(treeView =>
                            {
                                Grassland.Applications.MenuItemVM item = treeView.DataContext as Grassland.Applications.MenuItemVM;
                                if (item != null && item.ItemsView != null)
                                {
                                    item.ItemsView.Filter = menuItem => DrillDown(menuItem as Applications.StandardMenu, filterText);
                                    // Counting the filtered view tells whether any item survived
                                    // DrillDown, and only then is the tree expanded.
                                    if (item.ItemsView.OfType<object>().Count() > 0)
                                    {
                                        item.ExpandAll = true;
                                        hasItems = true;
                                    }
                                }
                            });

                            if (hasItems)
                            {
                                x.Tag = "Filter";
                                ((System.Windows.Controls.Expander)x).IsExpanded = true;
                            }
                            else
                            {
                                ((System.Windows.Controls.Expander)x).Tag = 0;
                                ((System.Windows.Controls.Expander)x).IsExpanded = false;
                            }
                        }
                    });
                // Only sections tagged "Filter" stay visible. Tag 0 becomes "0" through ToString
                // and is dropped.
                this.outlookbar.Sections.Filter = x =>
                ((MenuSection)x).Tag.ToString() == "Filter";
            }
        }

        /// <summary>
        /// Hidden items are always rejected. A parent is kept only if some descendant leaf matches,
        /// and its own DisplayName is never tested. For example, with filter "adm", a parent
        /// "Admin" whose only child is "Users" is hidden. The child view's filter is also set on
        /// the way down, so nested levels show only the matching branches.
        /// </summary>
        private bool DrillDown(Applications.StandardMenu item, string filterText)
        {
            if (item.Hide)
            {
                return false;
            }

            if (item.ChildMenus.Any())
            {
                item.ChildItemsView.Filter = childItem =>
                    DrillDown((Applications.StandardMenu)childItem, filterText);

                var childItems = item.ChildMenus.ToList();
                return childItems.Any(x => DrillDown(x, filterText));
            }
            else
            {
                return item.DisplayName.ToLowerInvariant().Contains(filterText.ToLowerInvariant());
            }
        }

        /// <summary>
        /// Collects descendants of type T depth-first. The search does not descend into a child
        /// that is already a T, so a TreeView nested inside another TreeView is not returned
        /// separately.
        /// </summary>
        public static List<T> FindVisualChildren<T>(DependencyObject obj) where T : DependencyObject
        {
            List<T> childList = new List<T>();
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                {
                    childList.Add((T)child);
                }
                else
                {
                    var childChildren = FindVisualChildren<T>(child);
                    childList.AddRange(childChildren);
                }
            }
            return childList;
        }
    }
}
