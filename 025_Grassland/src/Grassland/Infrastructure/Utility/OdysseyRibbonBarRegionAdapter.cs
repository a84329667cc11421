using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Odyssey.Controls;

namespace Grassland.Infrastructure.Utility
{
    /// <summary>
    /// The "RibbonBarRegionAdapter" is an IRegionAdapter that "hooks up" RibbonTabItems to a region.
    /// </summary>
    public class OdysseyRibbonBarRegionAdapter : ItemsControlRegionAdapter
    {
        /// <summary>
        /// The adapted region data.
        /// </summary>
        private  AdaptedRegionData adaptationData;

        /// <summary>
        /// The "RibbonBarRegionAdapter" is an IRegionAdapter that "hooks up" RibbonTabItems to a region.
        /// </summary>
        /// <param name="regionBehaviourFactory"></param>
        public OdysseyRibbonBarRegionAdapter(IRegionBehaviorFactory regionBehaviourFactory)
            : base(regionBehaviourFactory)
        {
        }

        #region ItemControlRegionAdapter overrides

        /// <summary>
        /// Adapt a <see cref="RibbonBar"/> to a region.
        /// </summary>
        /// <param name="region">The region.</param>
        /// <param name="regionTarget">The ribbonBar.</param>
        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            // The base type accepts any ItemsControl, so the concrete type is checked here before
            // anything is wired.
            var target = regionTarget as RibbonBar;

            if (target == null)
            {
                throw new ArgumentException("OdysseyRibbonBarRegionAdapter can only be used to adapt an instance of Odyssey.RibbonBar.", "regionTarget");
            }
            adaptationData = new AdaptedRegionData(region, target);
            // The lambda captures the adaptationData field rather than a local. If this adapter
            // adapts a second RibbonBar, earlier handlers see the newer data.
            target.SelectedTabIndexChanged += (sender, e) => target_SelectedTabIndexChanged(adaptationData, e);


            // This handler reads the adaptationData field, so each region's Views events act on
            // whichever RibbonBar was adapted last.
            region.Views.CollectionChanged += Views_CollectionChanged;
            region.ActiveViews.CollectionChanged += (sender, e) => ActiveViews_CollectionChanged(adaptationData, e);

            // Replaying the current views as a Reset does nothing, because Views_CollectionChanged
            // handles only Add, Remove, Move and Replace. Views registered before adaptation are
            // therefore never added to the ribbon here.
            Views_CollectionChanged(adaptationData, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
      
        #endregion

    
        /// <summary>
        /// Handles the CollectionChanged event of the Views control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void Views_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (DependencyObject view in e.NewItems)
                    {
                        AddView(adaptationData.Control, view);
                    }

                    // The first added view becomes active only when nothing is active yet. With a
                    // SingleActiveRegion, later additions leave the current selection alone.
                    if (!adaptationData.Region.ActiveViews.Any())
                    {
                        // Only the first item of a batch is activated; any further items in the
                        // same Add stay inactive.
                        adaptationData.Region.Activate(e.NewItems[0]);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:

                    foreach (var view in e.OldItems)
                    {
                        RemoveView(adaptationData.Control, view);
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    throw new InvalidOperationException("OdysseyRibbonBarRegionAdapter does not support NotifyCollectionChangedAction.Move from IRegion.ViewsCollection.");

                case NotifyCollectionChangedAction.Replace:
                    throw new InvalidOperationException("OdysseyRibbonBarRegionAdapter does not support NotifyCollectionChangedAction.Replace from IRegion.ViewsCollection.");
            }
        }
      
        /// <summary>
        /// Removes the view from ribbonBar Tabs and from ContextualTabSet if necessary.
        /// </summary>
        /// <param name="ribbonBar">The ribbonBar.</param>
        /// <param name="view">The view.</param>
        private static void RemoveView(RibbonBar ribbonBar, object view)
        {
            if (view is RibbonTabItem)
            {
                ribbonBar.Tabs.Remove(view as RibbonTabItem);
            }

            if (view is RibbonContextualTabSet)
            {
                // Removing any contextual set clears the one currently shown, whether or not it is
                // the set being removed. The set also stays in ContextualTabSets.
                ribbonBar.ContextualTabSet = null;
            }
            //刷新布局
            ribbonBar.OnApplyTemplate();
        }
   
        /// <summary>
        /// 加载视图到RibbonBar中含Tabitem以及上下文模式下的切换选项卡
        /// </summary>
        /// <param name="ribbonBar"></param>
        /// <param name="view">视图</param>
        private  void AddView(RibbonBar ribbonBar, DependencyObject view)
        {
            //1 添加普通选项卡到RibbonBar中
            if (view is RibbonTabItem)
            {
                var ribbonTabItem = view as RibbonTabItem;
                ribbonBar.Tabs.Add(ribbonTabItem);
            }
            //2 添加上下文选项卡到RibbonBar中
            if (view is RibbonContextualTabSet)
            {
                var contextual = view as RibbonContextualTabSet;
                // Contextual tab sets are deduplicated by runtime type, so a second instance of an
                // already-added type is silently dropped. ActivateView relies on this: it finds
                // the set by type with Single, which would throw on two of the same type.
                if (!ribbonBar.ContextualTabSets.Any(x => x.GetType() == contextual.GetType()))
                {
                    ribbonBar.ContextualTabSets.Add(contextual);
                }
            }
            //刷新布局
           ribbonBar.OnApplyTemplate();
        }
     

        /// <summary>
        /// Handles the CollectionChanged event of the ActiveViews control.
        /// </summary>
        /// <param name="data">The adaptation data.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private static void ActiveViews_CollectionChanged(AdaptedRegionData data, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first new item is handled, which is sufficient because a
                    // SingleActiveRegion holds at most one active view.
                    ActivateView(data.Control, e.NewItems[0] as DependencyObject);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Any deactivation clears the contextual set, even when the removed view is an
                    // ordinary tab. Because the region is single-active, the next activation
                    // restores whatever is needed.
                    data.Control.ContextualTabSet = null;
                    break;
                case NotifyCollectionChangedAction.Move:
                    throw new InvalidOperationException("OdysseyOutlookBarRegionAdapter does not support NotifyCollectionChangedAction.Move from IRegion.ActiveViewsCollection.");
                case NotifyCollectionChangedAction.Replace:
                    throw new InvalidOperationException("OdysseyOutlookBarRegionAdapter does not support NotifyCollectionChangedAction.Replace from IRegion.ActiveViewsCollection.");
            }
        }

        /// <summary>
        /// Activates the view.
        /// </summary>
        /// <param name="ribbonBar">The ribbon bar.</param>
        /// <param name="view">The view.</param>
        private static void ActivateView(RibbonBar ribbonBar, DependencyObject view)
        {
            if (view is RibbonTabItem )
            {
                // Single throws when the tab is not in Tabs, for example a view activated before
                // it was added through the Views handler.
                var newSelectedTab = ribbonBar.Tabs.Single(s => s == view);
                ribbonBar.SelectedItem = newSelectedTab;
            }

            if (view is RibbonContextualTabSet)
            {
                // The lookup is by type rather than by reference, so an instance dropped as a
                // duplicate in AddView still activates the copy that is already on the ribbon.
                var ribbonContextualTabSet = ribbonBar.ContextualTabSets.Single(s => s.GetType() == view.GetType());

                if (ribbonContextualTabSet != ribbonBar.ContextualTabSet)
                {
                    ribbonBar.ContextualTabSet = ribbonContextualTabSet;
                    // Selecting the first tab of the set throws when the set has no tabs. The tab
                    // is selected only when the set actually changes, so reactivating the current
                    // set keeps the user's tab.
                    ribbonBar.SelectedTabItem = ribbonContextualTabSet.Tabs.First();

                }
                
            }
        }

        /// <summary>
        /// 当RibbonBar的SelectedTabIndex属性改变时调用
        /// </summary>
        /// <param name="adaptationData"></param>
        /// <param name="e"></param>
        private static void target_SelectedTabIndexChanged(AdaptedRegionData adaptationData, RoutedPropertyChangedEventArgs<int> e)
        {
        }

        /// <summary>
        /// Creates an instance of Region that will be associated with the RibbonBar being adapted.
        /// </summary>
        /// <returns>A new instance of <see cref="Region"/>.</returns>
        protected override IRegion CreateRegion()
        {
            // One active view at a time means one tab or one contextual set, which matches the
            // ribbon's single selection.
            return new SingleActiveRegion();
        }
     


        /// <summary>
        /// AdaptedRegionData
        /// </summary>
        public class AdaptedRegionData
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="AdaptedRegionData"/> class.
            /// </summary>
            /// <param name="region">The region.</param>
            /// <param name="control">The control.</param>
            public AdaptedRegionData(IRegion region, RibbonBar control)
            {
                Region = region;

                Control = control;

            }

            /// <summary>
            /// Region
            /// </summary>
            public readonly IRegion Region;

            /// <summary>
            /// Control
            /// </summary>
            public readonly RibbonBar Control;


        }
    }
}
