/*
 * Binds a Prism region to a WPF Ribbon so that region views become ribbon tabs and tab selection
 * follows region activation. Adapt stores the ribbon and region and hooks three events: added and
 * removed views add or remove tabs, activated views select their tab, and ribbon selection changes
 * activate the selected view. A view whose type carries RibbonContextualAttribute is placed under
 * a contextual tab group, which is found by header or type or created from the attribute. Removing
 * such a view removes the matching groups.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;

namespace Grassland.Infrastructure.Utility
{
    /// <summary>
    /// Adapter using ribbon as a region
    /// </summary>
    public class RibbonRegionAdapter : RegionAdapterBase<Ribbon>
    {
        /// <summary>
        /// Adapt sets these and every event handler reads them; they hold the ribbon and region
        /// from the last Adapt call.
        /// </summary>
        private Ribbon ribbon;
        private IRegion region;

        /// <summary>
        /// Initializes a new instance of the <see cref="RibbonRegionAdapter"/> class.
        /// </summary>
        /// <param name="regionBehaviourFactory">The region behaviour factory.</param>
        public RibbonRegionAdapter(IRegionBehaviorFactory regionBehaviourFactory)
            : base(regionBehaviourFactory)
        {

        }

        /// <summary>
        /// adapation
        /// </summary>
        /// <param name="region"></param>
        /// <param name="regionTarget"></param>
        protected override void Adapt(IRegion region, Ribbon regionTarget)
        {
            this.ribbon = regionTarget;
            this.region = region;
            ribbon.SelectionChanged += new SelectionChangedEventHandler(target_SelectionChanged);
            region.Views.CollectionChanged += new NotifyCollectionChangedEventHandler(Views_CollectionChanged);
            region.ActiveViews.CollectionChanged += new NotifyCollectionChangedEventHandler(ActiveViews_CollectionChanged);
        }

        /// <summary>
        /// Only additions are handled. A view leaving ActiveViews needs no action, because
        /// selecting the newly active tab replaces the old selection.
        /// </summary>
        private void ActiveViews_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var newDependencyObject in e.NewItems.OfType<DependencyObject>())
                    {
                        ActivateView(newDependencyObject);
                    }
                    break;
            }
        }

        private void ActivateView(DependencyObject view)
        {
            if (view is RibbonTab)
            {
                // First throws InvalidOperationException if the activated tab is not among the
                // ribbon's items.
                IEnumerable<RibbonTab> query = from x in ribbon.Items.OfType<RibbonTab>() where x == view select x;
                ribbon.SelectedItem = query.First();
            }
        }

        private void Views_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace, Move and Reset actions are not handled.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (DependencyObject newDependencyObject in e.NewItems.OfType<DependencyObject>())
                    {
                        AddView(ribbon, newDependencyObject);
                    }

                    // A new view is activated only if the region already has an active view. In a
                    // SingleActiveRegion this deactivates the previous view, and the ActiveViews
                    // handler then selects the new tab.
                    if (region.ActiveViews.Any()) region.Activate(e.NewItems[0]);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (DependencyObject oldDependencyObject in e.OldItems.OfType<DependencyObject>())
                    {
                        RemoveView(oldDependencyObject);
                    }
                    break;
            }
        }

        private void RemoveView(DependencyObject view)
        {
            if (view is RibbonTab)
            {
                ribbon.Items.Remove(view);
            }

            // SingleOrDefault throws if the type carries more than one RibbonContextualAttribute.
            RibbonContextualAttribute attribute =
                view.GetType().GetCustomAttributes(true).SingleOrDefault(x => x is RibbonContextualAttribute)
                    as RibbonContextualAttribute;
            if (attribute != null)
            {
                // Collects every contextual group that matches the attribute's group type or
                // header. It also adds any group whose header equals the Domain's display name,
                // which is the header AddView gives to groups it builds from a Domain.
                List<RibbonContextualTabGroup> rtts =
                    ribbon.ContextualTabGroups.Where(x => x.GetType() == attribute.ContextualTab || x.Header.ToString() == attribute.Header).ToList();

                if (attribute.Domain != null)
                {
                    rtts.AddRange(
                        ribbon.ContextualTabGroups.Where(
                            x => x.Header.ToString() == DisplayNameHelper.GetDisplayName(attribute.Domain)));
                }

                rtts.ForEach(x => { ribbon.ContextualTabGroups.Remove(x); });
                // This also removes the view itself when it is a contextual group; for any other
                // view the cast yields null.
                ribbon.ContextualTabGroups.Remove(view as RibbonContextualTabGroup);
            }


        }

        /// <summary>
        /// Links a tab to a contextual group before adding it to the ribbon. A view without the
        /// attribute is simply appended to Items.
        /// </summary>
        private void AddView(Ribbon ribbon, DependencyObject view)
        {
            RibbonContextualAttribute attribute =
                view.GetType().GetCustomAttributes(true).SingleOrDefault(x => x is RibbonContextualAttribute)
                    as RibbonContextualAttribute;
            if (attribute != null)
            {
                //判断主菜单上下文菜单是否存在，若存在，则不进行下面的主菜单上下文建立
                RibbonContextualTabGroup tabgroup = ribbon.ContextualTabGroups.FirstOrDefault(x => x.Header.ToString() == attribute.Header || x.GetType() == attribute.ContextualTab);
                // An existing group is reused. Only when none matches is one created, tried in
                // this order: an instance of the attribute's ContextualTab type, then a group
                // named after the Domain and coloured from its UIPresentationAttribute, then one
                // built from the attribute's own Header and BackgroundColor.
                if (tabgroup == null)
                {               
                    Type contextualTabType = attribute.ContextualTab;
                    if (contextualTabType != null)
                    {
                        // The as-cast gives null when the type is not a RibbonContextualTabGroup;
                        // in that case no group is added and the tab is not linked.
                        tabgroup =  Activator.CreateInstance(contextualTabType) as RibbonContextualTabGroup;
                    }
                    else if (attribute.Domain!=null && AttributeRetriever.GetAttribute<UIPresentationAttribute>(attribute.Domain) != null)
                    {
                        // ColorConverter parses opt.Color, so it accepts forms such as "#FF3366"
                        // or a named colour such as "Red".
                        var opt = AttributeRetriever.GetAttribute<UIPresentationAttribute>(attribute.Domain);
                        tabgroup = new RibbonContextualTabGroup()
                        {
                            Header = DisplayNameHelper.GetDisplayName(attribute.Domain),
                            Background = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(opt.Color))
                        };
                    }
                    else
                    {
                        tabgroup = new RibbonContextualTabGroup()
                        {
                            Header = attribute.Header,
                            Background = new System.Windows.Media.SolidColorBrush(attribute.BackgroundColor)
                        };
                    }

                    if (tabgroup != null)
                    {
                        ribbon.ContextualTabGroups.Add(tabgroup);
                        tabgroup.Visibility = Visibility.Visible;
                    }
           
                }

                if (tabgroup != null)
                {
                    RibbonTab x = view as RibbonTab;
                    // The WPF Ribbon places a tab under the contextual group whose Header equals
                    // the tab's ContextualTabGroupHeader, so this string is the only link between
                    // them.
                    x.ContextualTabGroupHeader = tabgroup.Header.ToString();
                }
            }

            ribbon.Items.Add(view);

        }


        /// <summary>
        /// SelectionChanged is a routed event that bubbles, so selections inside a ComboBox hosted
        /// in the ribbon also arrive here and are skipped. When the selection is cleared, the first
        /// view is activated so the region keeps an active view.
        /// </summary>
        private void target_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.OriginalSource is ComboBox) return;
            if (e.AddedItems.Count != 0)
                this.region.Activate(e.AddedItems[0]);
            else if (this.region.Views.Any())
                this.region.Activate(this.region.Views.First());
        }

        /// <summary>
        /// Create the RibbonRegion.
        /// </summary>
        /// <returns></returns>
        protected override IRegion CreateRegion()
        {
            // A SingleActiveRegion keeps at most one active view, which matches the ribbon's
            // single selected tab.
            return new SingleActiveRegion();
        }
    }
}
