/*
 * Adapts an Odyssey OutlookBar to a Prism region, so that each view added to the region becomes an
 * OutlookSection and the selected section follows the region's active view. Adapt hooks three
 * handlers. When the bar's section changes, the chosen view is activated and its INavigationAware
 * data context is told. When a view becomes active, its section is selected. When views are added
 * or removed, sections are created or dropped. The static handlers share only an AdaptedRegionData
 * pair of region and bar, which the lambdas capture. Each section's header, image and sort
 * position come from SetSectionProperties, and Move or Replace changes on either collection throw.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using BradaFen.Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using Odyssey.Controls;
using Grassland.Declarative;

namespace Grassland.Infrastructure
{
    /// <summary>
    /// Represents a region wrapping around a Odyssey.
    /// </summary>
    /// <remarks>
    /// Since Odyssey.OutlookBar adds a content control which wraps the actual content,
    /// this region sets a new DataContext for the actual content, to be the corresponding
    /// contentcontrol's DataContext;
    /// </remarks>
    public class OdysseyOutlookBarRegionAdapter : ItemsControlRegionAdapter
    {
        private ICollectionView collectionViewSource;

        public OdysseyOutlookBarRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        /// <summary>
        /// Makes a Odyssey.OutlookBar available to a region so that the control participates in the region navigation
        /// system.
        /// </summary>
        /// <param name="region">The new region being used.</param>
        /// <param name="regionTarget">The Odyssey.OutlookBar to adapt to a region.</param>
        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            AdaptedRegionData adaptationData;
            // Only an OutlookBar is accepted; any other ItemsControl throws before a handler is
            // attached, so the region stays unhooked.
            var outlookbar = regionTarget as OutlookBar;
            if (outlookbar == null)
            {
                throw new ArgumentException("OdysseyOutlookBarRegionAdapter can only be used to adapt an instance of Odyssey.OutlookBar.",
                                            "regionTarget");
            }

            // The struct is created once and captured by all three lambdas, so every handler for
            // this bar works on the same region and control.
            adaptationData = new AdaptedRegionData(region, outlookbar);
            outlookbar.SelectedSectionChanged += (sender, e) => OnOutlookBarSelectedSectionChanged(adaptationData, e);

            // we listen to the ActiveViewsChanged because we need to update the ContentControl.DataContext to be the same as the actual content.
            ((INotifyCollectionChanged)region.ActiveViews).CollectionChanged += (sender, e) => OnActiveViewsCollectionChanged(adaptationData, e);

            // we listen to the CollectionChanged as well, in order to be able to adapt the content. (ContentControl)
            ((INotifyCollectionChanged)region.Views).CollectionChanged += (sender, e) => OnViewsCollectionChanged(adaptationData, e);
        }

        protected override IRegion CreateRegion()
        {
            // A SingleActiveRegion keeps at most one active view, matching the one selected
            // section; activating a view deactivates the previous one.
            return new SingleActiveRegion();
        }

        private static void OnOutlookBarSelectedSectionChanged(AdaptedRegionData data, RoutedPropertyChangedEventArgs<OutlookSection> e)
        {
            if (e.NewValue != null)
            {
                // Activating the content raises the ActiveViews Add handler, which sets
                // SelectedSection to the section that is already selected.
                data.Region.Activate(e.NewValue.Content);

                // OnNavigatedTo and OnNavigatedFrom both receive a null navigation context, and
                // the newly selected view is told before the old one.
                if (e.NewValue.Content is FrameworkElement &&
                    (e.NewValue.Content as FrameworkElement).DataContext is INavigationAware)
                {
                    ((e.NewValue.Content as FrameworkElement).DataContext as INavigationAware).OnNavigatedTo(null);
                }
            }

            // navigation evaluation
            if (e.OldValue != null && 
                e.OldValue.Content is FrameworkElement &&
                (e.OldValue.Content as FrameworkElement).DataContext is INavigationAware)
            {
                ((e.OldValue.Content as FrameworkElement).DataContext as INavigationAware).OnNavigatedFrom(null);
            }
        }

        private static void OnActiveViewsCollectionChanged(AdaptedRegionData data, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first added item is read, since a single-active region activates
                    // one view at a time. SingleOrDefault throws if two sections hold the same
                    // view, and a view with no section, such as a collapsed one, leaves the
                    // selection unchanged.
                    var activeView = e.NewItems[0];
                    var selectedView = data.Control.Sections.SingleOrDefault(s => s.Content == activeView);
                    if (selectedView != null)
                    {
                        data.Control.SelectedSection = selectedView;
                    }

                    break;
                case NotifyCollectionChangedAction.Move:
                    throw new InvalidOperationException(
                        "OdysseyOutlookBarRegionAdapter does not support NotifyCollectionChangedAction.Move from IRegion.ActiveViewsCollection.");

                case NotifyCollectionChangedAction.Replace:
                    throw new InvalidOperationException(
                        "OdysseyOutlookBarRegionAdapter does not support NotifyCollectionChangedAction.Replace from IRegion.ActiveViewsCollection.");

                // Deactivation is ignored, so the bar keeps its selected section when the region
                // deactivates a view.
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }

        private static void OnViewsCollectionChanged(AdaptedRegionData data, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each new view must be a DependencyObject, or the foreach cast throws
                    // InvalidCastException.
                    foreach (DependencyObject newItem in e.NewItems)
                    {
                        AddView(data.Control, newItem);
                    }

                    // When nothing is active yet, the first new view is activated, which selects
                    // its section through the ActiveViews handler. For example, the first view
                    // added to an empty region becomes both active and selected. A collapsed first
                    // view is still activated even though it has no section.
                    if (!data.Region.ActiveViews.Any())
                    {
                        data.Region.Activate(e.NewItems[0]);
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var oldItem in e.OldItems)
                    {
                        RemoveView(data.Control, oldItem);
                    }

                    break;
                case NotifyCollectionChangedAction.Move:
                    throw new InvalidOperationException(
                        "OdysseyOutlookBarRegionAdapter does not support NotifyCollectionChangedAction.Move from IRegion.ViewsCollection.");

                case NotifyCollectionChangedAction.Replace:
                    throw new InvalidOperationException(
                        "OdysseyOutlookBarRegionAdapter does not support NotifyCollectionChangedAction.Replace from IRegion.ViewsCollection.");

                // A Reset leaves the existing sections in place.
                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }

        private static void AddView(OutlookBar outlookBar, DependencyObject view)
        {
            // A collapsed UserControl gets no section, so it cannot be selected from the bar, and
            // RemoveView later finds nothing to remove for it.
            if (view is UserControl && (view as UserControl).Visibility == Visibility.Collapsed)
            {
                return;
            }

            var outlookBarSection = new OutlookSection
            {
                Content = view
            };

            // This runs before the ordering loop because the loop reads the Tag it sets. A Tag
            // must be an int or null, since the comparison casts it.
            SetSectionProperties(outlookBarSection, view);

            // Sections are kept ordered by their int Tag: the new one goes before the first
            // section with a larger Tag, else it is appended after the last, so equal Tags keep
            // insertion order. Example: Tags 10, 30 and a new 20 give 10, 20, 30; a new 40 is
            // appended. Sections with a null Tag are passed over, and a new section without a Tag
            // is appended.
            for (int i = 0; i < outlookBar.Sections.Count; i++)
            {
                if (outlookBarSection.Tag != null && outlookBar.Sections[i].Tag != null && (int)outlookBarSection.Tag < (int)outlookBar.Sections[i].Tag)
                {
                    outlookBar.Sections.Insert(i, outlookBarSection);
                    break;
                }
                else if (outlookBar.Sections.Count == (i + 1))
                {
                    outlookBar.Sections.Add(outlookBarSection);
                    break;
                }
            }

            // The loop makes no pass on an empty bar, so the first section is added here.
            if (!outlookBar.Sections.Any())
            {
                outlookBar.Sections.Add(outlookBarSection);
            }
        }

        private static void RemoveView(OutlookBar outlookBar, object view)
        {
            // A view without a section, such as a collapsed one, has nothing to remove; two
            // sections holding the same view make SingleOrDefault throw.
            var section = outlookBar.Sections.SingleOrDefault(s => s.Content == view);
            if (section == null)
            {
                return;
            }
            // Removing a section can shift the bar's selection, so a previously selected section
            // other than the removed one is selected again afterwards.
            var oldSelectedSection = outlookBar.SelectedSection;
            outlookBar.Sections.Remove(section);

            if (oldSelectedSection != section)
            {
                outlookBar.SelectedSection = oldSelectedSection;
            }

            // When the index points past the end, it is pulled back by one; for example, index 2
            // with two sections left becomes 1.
            if (outlookBar.SelectedSectionIndex >= outlookBar.Sections.Count)
            {
                outlookBar.SelectedSectionIndex--;
            }
        }

        private static void SetSectionProperties(OutlookSection section, DependencyObject view)
        {
            // Inherited attributes count because GetCustomAttributes is called with true, and only
            // the first SideBarAttribute found is used.
            SideBarAttribute sideBarAttr = view.GetType().GetCustomAttributes(true).OfType<SideBarAttribute>().FirstOrDefault();
            if (sideBarAttr != null)
            {
                // 基于实体模型和统计模型的样式
                if (sideBarAttr.Domain != null)
                {
                    // 如果视图定义来自实体 UI 模型
                    Grassland.Declarative.DocumentAttribute entityAttr = Grassland.Foundation.AttributeRetriever.GetAttribute<Grassland.Declarative.DocumentAttribute>(sideBarAttr.Domain);
                    // Header, image and Tag are set only when the attribute has both ShortName and
                    // Color. If neither check below passes, the section has no Tag and is appended
                    // at the end.
                    if (entityAttr != null &&
                        !string.IsNullOrEmpty(entityAttr.ShortName) &&
                        !string.IsNullOrEmpty(entityAttr.Color))
                    {
                        section.Header = Grassland.Declarative.DisplayNameHelper.GetDisplayName(sideBarAttr.Domain);
                        section.Image = DocIconGenerator.Generate(entityAttr.Color, entityAttr.ShortName);
                        section.Tag = sideBarAttr.SortOrder;
                    }

                    // 如果视图定义来自统计 UI 模型
                    Grassland.Declarative.UIPresentationAttribute uiAttr = Grassland.Foundation.AttributeRetriever.GetAttribute<Grassland.Declarative.UIPresentationAttribute>(sideBarAttr.Domain);
                    // This check runs after the document one, so when both attributes qualify, the
                    // presentation attribute's header, image and Tag are the ones kept.
                    if (uiAttr != null &&
                        !string.IsNullOrEmpty(uiAttr.ShortName) &&
                        !string.IsNullOrEmpty(uiAttr.Color))
                    {
                        section.Header = Grassland.Declarative.DisplayNameHelper.GetDisplayName(sideBarAttr.Domain);
                        section.Image = DocIconGenerator.Generate(uiAttr.Color, uiAttr.ShortName);
                        section.Tag = sideBarAttr.SortOrder;
                    }
                }
                else
                {
                    // Without an explicit Header, the type name supplies one when it contains
                    // BarV; for example, a type named MainBarV gives Main. Otherwise the header
                    // stays unset.
                    if (!string.IsNullOrEmpty(sideBarAttr.Header))
                    {
                        section.Header = sideBarAttr.Header;
                    }
                    else if (view.GetType().Name.Contains("BarV"))
                    {
                        section.Header = view.GetType().Name.Replace("BarV", string.Empty);
                    }

                    if (!string.IsNullOrEmpty(sideBarAttr.Logo))
                    {
                        var image = new BitmapImage();
                        image.BeginInit();
                        // Logo must be an absolute URI, since the Uri(string) constructor throws
                        // UriFormatException on a relative one.
                        image.UriSource = new Uri(sideBarAttr.Logo);
                        image.EndInit();
                        section.Image = image;
                    }

                    // In this branch the Tag is always set, even when header and logo are missing.
                    section.Tag = sideBarAttr.SortOrder;
                }
            }
            else
            {
                // Without a SideBarAttribute, metadata attached to the view through SetMetadata
                // takes precedence over metadata the view implements itself.
                IOdysseyOutlookBarSectionMetadata metadata = OdysseyOutlookBarSectionMetadata.GetMetadata(view);

                if (metadata != null)
                {
                    // Attached metadata sets no Tag, so the section is appended, and the ordering
                    // loop passes over it when later sections are inserted.
                    section.Header = metadata.Header;
                    section.Image = metadata.Icon;
                }
                else
                {
                    metadata = view as IOdysseyOutlookBarSectionMetadata;

                    if (metadata != null)
                    {
                        section.Header = metadata.Header;
                        section.Image = metadata.Icon;
                        // Only a view that implements the metadata interface itself supplies a
                        // sort order on this path.
                        section.Tag = metadata.SortOrder;
                    }
                }
            }
        }
        /// <summary>
        /// Convenience class to hold the data needed for adapt the region.
        /// </summary>
        private struct AdaptedRegionData
        {
            /// <summary>
            /// The struct is copied into each lambda, but both readonly references point to the
            /// same region and bar in every copy.
            /// </summary>
            public readonly IRegion Region;
            public readonly OutlookBar Control;
            public AdaptedRegionData(IRegion region, OutlookBar control)
            {
                this.Region = region;
                this.Control = control;
            }
        }
    }
}
