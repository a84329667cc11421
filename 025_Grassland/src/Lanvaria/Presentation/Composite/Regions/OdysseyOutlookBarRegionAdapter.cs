using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lanvaria.Presentation.Composite.Metadata;
using Microsoft.Practices.Prism.Regions;
using Odyssey.Controls;

namespace Lanvaria.Presentation.Composite.Regions {
	/// <summary>
	/// Adapter that creates a new <see cref="Region"/> and binds all the views to the adapted
	/// <see cref="ItemsControl"/>.
	/// </summary>
	/// <seealso cref="RegionAdapterBase{T}"/>
	public class OdysseyOutlookBarRegionAdapter : ItemsControlRegionAdapter {
		/// <summary>
		/// Initializes a new instance of <see cref="OdysseyOutlookBarRegionAdapter"/>.
		/// </summary>
		/// <param name="regionBehaviorFactory">The factory used to create the region behaviors to attach to the created regions.</param>
		public OdysseyOutlookBarRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
			: base(regionBehaviorFactory) {
		}

		/// <summary>
		/// Provides new adapters for regions that don't have one explicitly configured.
		/// It wires up the <see cref="IRegion"/> to the <see cref="OutlookBar"/>.
		/// </summary>
		/// <param name="region">The new region being used.</param>
		/// <param name="regionTarget">The object to adapt.</param>
		protected override void Adapt(IRegion region, ItemsControl regionTarget) {
			// The struct captures region and bar together for the static handlers below.
			var adaptationData = default(AdaptedRegionData);
			var outlookBar = regionTarget as OutlookBar;
			if (outlookBar == null) {
				throw new ArgumentException("OdysseyOutlookBarRegionAdapter can only be used to adapt an instance of Odyssey.OutlookBar.", "regionTarget");
			}
			adaptationData = new AdaptedRegionData(region, outlookBar);
			// Selection in the bar and activation in the region follow each other both ways.
			// Setting SelectedSection from OnActiveViewsCollectionChanged re-enters this handler.
			outlookBar.SelectedSectionChanged += (sender, e) => OnOutlookBarSelectedSectionChanged(adaptationData, e);
			region.ActiveViews.CollectionChanged += (sender, e) => OnActiveViewsCollectionChanged(adaptationData, e);
			region.Views.CollectionChanged += (sender, e) => OnViewsCollectionChanged(adaptationData, e);
		}

		/// <summary>
		/// Template method to create new region instances of the type used by this adapter.
		/// </summary>
		/// <remarks>
		/// This adapter requires the use of a region implementing <see cref="IViewsCollection"/> and
		/// <see cref="IActiveAware"/>. For example, <see cref="AllActiveRegion"/> or <see cref="SingleActiveRegion"/>.
		/// </remarks>
		/// <returns>A new instance of <see cref="SingleActiveRegion"/>.</returns>
		protected override IRegion CreateRegion() {
			// A single active view matches the bar, which has one selected section.
			return new SingleActiveRegion();
		}

		private static void OnOutlookBarSelectedSectionChanged(AdaptedRegionData data, RoutedPropertyChangedEventArgs<OutlookSection> e) {
			// The new view is told it was navigated to before the old one hears it was left. Both
			// calls get a null context.
			if (e.NewValue != null) { // when clearing all sections selection will be cleared
				data.Region.Activate(e.NewValue.Content);
				if ((e.NewValue.Content is FrameworkElement) && ((e.NewValue.Content as FrameworkElement).DataContext is INavigationAware)) {
					(((e.NewValue.Content as FrameworkElement).DataContext) as INavigationAware).OnNavigatedTo(null);
				}
			}
			if ((e.OldValue != null) && (e.OldValue.Content is FrameworkElement) && (e.OldValue.Content as FrameworkElement).DataContext is INavigationAware) {
				(((e.OldValue.Content as FrameworkElement).DataContext) as INavigationAware).OnNavigatedFrom(null);
			}
		}

		private static void OnActiveViewsCollectionChanged(AdaptedRegionData data, NotifyCollectionChangedEventArgs e) {
			switch (e.Action) {
				case NotifyCollectionChangedAction.Add:
					var activeView = e.NewItems[0];
					// An active view with no section, for example a collapsed
					// UserControl that AddView skipped, leaves the selection as it is.
					OutlookSection section = data.Control.Sections.SingleOrDefault(s => s.Content == activeView);
					if (section != null) {
						data.Control.SelectedSection = section;
					}
					break;
				case NotifyCollectionChangedAction.Move:
					// Only Add is mapped; Remove of an active view needs no action because
					// selection follows Views removal.
					throw new InvalidOperationException("OdysseyOutlookBarRegionAdapter does not support " +
									   "NotifyCollectionChangedAction.Move from IRegion.ActiveViewsCollection.");
				case NotifyCollectionChangedAction.Replace:
					throw new InvalidOperationException("OdysseyOutlookBarRegionAdapter does not support " +
									   "NotifyCollectionChangedAction.Replace from IRegion.ActiveViewsCollection.");
			}
		}

		private static void OnViewsCollectionChanged(AdaptedRegionData data, NotifyCollectionChangedEventArgs e) {
			switch (e.Action) {
				case NotifyCollectionChangedAction.Add:
					foreach (object item in e.NewItems) {
						AddView(data.Control, (DependencyObject)item);
					}
                    // Only the first of the added items is activated, and only when the region had
                    // no active view.
                    if (data.Region.ActiveViews.Any())
                    {
                        break;
                    }
                    data.Region.Activate(e.NewItems[0]);
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (object item in e.OldItems) {
						RemoveView(data.Control, item);
					}
					break;
				case NotifyCollectionChangedAction.Move:
					throw new InvalidOperationException("OdysseyOutlookBarRegionAdapter does not support " +
									   "NotifyCollectionChangedAction.Move from IRegion.ViewsCollection.");
				case NotifyCollectionChangedAction.Replace:
					throw new InvalidOperationException("OdysseyOutlookBarRegionAdapter does not support " +
									   "NotifyCollectionChangedAction.Replace from IRegion.ViewsCollection.");
			}
		}

		private static void AddView(OutlookBar outlookBar, DependencyObject view) {
			// Collapsed user controls get no section.
			if ((view is UserControl) && (view as UserControl).Visibility == Visibility.Collapsed) {
				return;
			}
			var section = new OutlookSection() { Content = view };
			SetSectionProperties(section, view);
			outlookBar.Sections.Add(section);
		}

		private static void RemoveView(OutlookBar outlookBar, object view) {
			// A view with no section is skipped; SingleOrDefault throws when several sections share it.
			OutlookSection section = outlookBar.Sections.SingleOrDefault(s => s.Content == view);
			if (section == null) {
				return;
			}
			// Selection is captured first because removing a section can change the bar's
			// selection.
			var currentSelection = outlookBar.SelectedSection;
			outlookBar.Sections.Remove(section);
			if (currentSelection != section) { // currentSelection already cleared, restoring selection
				outlookBar.SelectedSection = currentSelection;
			}
			// Keeps the index in range after removing the last section. For example, with 3
			// sections and index 2, one removal leaves 2 sections and index 1.
			if (outlookBar.SelectedSectionIndex >= outlookBar.Sections.Count) {
				outlookBar.SelectedSectionIndex--;
			}
		}

		private static void SetSectionProperties(OutlookSection section, DependencyObject view) {
			// Attached metadata takes priority; the view's own interface is only the fallback. If
			// neither exists, the header and image stay unset.
			IOdysseyOutlookBarSectionMetadata metaData = OdysseyOutlookBarSectionMetadata.GetMetadata(view);
			if (metaData != null) {
				section.Header = metaData.Header;
				section.Image = metaData.Icon;
				return;
			}
			metaData = view as IOdysseyOutlookBarSectionMetadata;
			if (metaData == null) {
				return;
			}
			section.Header = metaData.Header;
			section.Image = metaData.Icon;
		}

		/// <summary>
		/// A readonly pair, copied into each handler closure.
		/// </summary>
		private struct AdaptedRegionData {
			public readonly IRegion Region;
			public readonly OutlookBar Control;
			public AdaptedRegionData(IRegion region, OutlookBar control) {
				Region = region;
				Control = control;
			}
		}
	}
}
