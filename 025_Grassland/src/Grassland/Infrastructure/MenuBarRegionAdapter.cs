/*
 * Fills a MenuBar from a Prism region. Each added view is wrapped in a MenuSection whose header,
 * icon and sort position come from the SideBarAttribute on the view's type, and removing a view
 * removes its section. Adapt checks the target and subscribes a handler that gets the region and
 * menu through an AdaptedRegionData value. The region is a SingleActiveRegion. Move and Replace
 * changes throw, and Reset changes are ignored.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using FontAwesome.WPF;
using Grassland.Declarative;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;

namespace Grassland.Infrastructure
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	public class MenuBarRegionAdapter : ItemsControlRegionAdapter
	{
		public MenuBarRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
		{
		}

	    protected override void Adapt(IRegion region, ItemsControl regionTarget)
		{
			var menuBar = regionTarget as MenuBar;
			if (menuBar == null)
			{
				throw new ArgumentException("MenuBarRegionAdapter can only be used to adapt an instance of MenuBar.", "regionTarget");
			}

            var adaptationData = new AdaptedRegionData(region, menuBar);

		    // base.Adapt is not called, so Sections is filled only by this handler.
		    region.Views.CollectionChanged += (sender, e) => OnViewsCollectionChanged(adaptationData, e);
		}

		protected override IRegion CreateRegion()
		{
			return new SingleActiveRegion();
		}

		private static void OnViewsCollectionChanged(AdaptedRegionData data, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (DependencyObject view in e.NewItems)
					{
						AddView(data.Control, view);
					}
					if (!data.Region.ActiveViews.Any())
					{
						// The first new view is activated when none is active, even if AddView
						// skipped it as collapsed.
						data.Region.Activate(e.NewItems[0]);
					}
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (DependencyObject view in e.OldItems)
                    {
                        RemoveView(data.Control, view);
                    }

                    break;

				case NotifyCollectionChangedAction.Move:
					throw new InvalidOperationException(
						"MenuBarRegionAdapter does not support NotifyCollectionChangedAction.Move from IRegion.ViewsCollection.");

				case NotifyCollectionChangedAction.Replace:
					throw new InvalidOperationException(
						"MenuBarRegionAdapter does not support NotifyCollectionChangedAction.Replace from IRegion.ViewsCollection.");

				case NotifyCollectionChangedAction.Reset:
					// Do nothing
					break;
			}
		}

		/// <summary>
		/// Collapsed user controls get no section; a later Remove of that view is ignored in
		/// RemoveView.
		/// </summary>
		private static void AddView(MenuBar menuBar, DependencyObject view)
		{
			if (view is UserControl)
			{
				if((view as UserControl).Visibility == Visibility.Collapsed)
					return;
			}
			
            var section = new MenuSection
            {
                ChildMenu = view
            };

			if (view is FrameworkElement && (view as FrameworkElement).DataContext != null)
			{
				// The section takes the view's DataContext so the Notification and Enabled paths
				// resolve against the view's data; a view without a DataContext gets no bindings.
				section.DataContext = (view as FrameworkElement).DataContext;

				section.SetBinding(MenuSection.NotificationProperty, "Notification");
				section.SetBinding(MenuSection.ShowProperty, "Enabled");
			}
			SetSectionProperties(section, view);
			// Inserts before the first section that has a larger Tag. Sections with a null Tag are
			// skipped, and a section whose own Tag is null is added at the end.
			for (var i = 0; i < menuBar.Sections.Count; i++)
			{
				if (section.Tag != null && (menuBar.Sections[i] as MenuSection).Tag != null && 
					(int) section.Tag < (int) (menuBar.Sections[i] as MenuSection).Tag)
				{
					menuBar.Sections.Insert(i, section);
					break;
				}
				else if (menuBar.Sections.Count == i + 1)
				{
					menuBar.Sections.Add(section);
					break;
				}
			}
            // The loop does not run on an empty menu, so the first section is added here.
            if (menuBar.Sections.Count == 0)
            {
                menuBar.Sections.Add(section);
            }
		}

		private static void RemoveView(MenuBar menuBar, object view)
		{
			// SingleOrDefault throws if more than one section holds this view; none is ignored.
			var section = menuBar.Sections.OfType<MenuSection>().SingleOrDefault(s => s.ChildMenu == view);
			if (section != null)
				menuBar.Sections.Remove(section);
		}

		private static void SetSectionProperties(MenuSection section, DependencyObject view)
		{
			// Without a SideBarAttribute nothing is set, so Tag stays null and AddView appends the
			// section.
			var sideBarAttribute =
			view.GetType()
			    .GetCustomAttributes(true)
			    .OfType<SideBarAttribute>()
			    .FirstOrDefault();

			if (sideBarAttribute != null)
			{
				if (sideBarAttribute.Domain != null)
				{
					var attrign = AttributeRetriever.GetAttribute<DocumentAttribute>(sideBarAttribute.Domain);

					if (attrign != null && !string.IsNullOrEmpty(attrign.ShortName) &&
					    !string.IsNullOrEmpty(attrign.Color))
					{
						section.HeaderText = DisplayNameHelper.GetDisplayName(sideBarAttribute.Domain);
						section.Icon = DocIconGenerator.Generate(attrign.Color, attrign.ShortName);
						section.Tag = sideBarAttribute.SortOrder;
					}

					// Checked after the DocumentAttribute, so when both qualify, the header and
					// icon from this attribute are kept. If neither qualifies, Tag stays null.
					var pattrign = AttributeRetriever.GetAttribute<UIPresentationAttribute>(sideBarAttribute.Domain);

					if (pattrign != null && !string.IsNullOrEmpty(pattrign.ShortName) &&
					    !string.IsNullOrEmpty(pattrign.Color))
					{
						section.HeaderText = DisplayNameHelper.GetDisplayName(sideBarAttribute.Domain);
						section.Icon = DocIconGenerator.Generate(pattrign.Color, pattrign.ShortName);
						section.Tag = sideBarAttribute.SortOrder;
					}
				}
				else
				{
					if (!string.IsNullOrEmpty(sideBarAttribute.Header))
					{
						section.HeaderText = sideBarAttribute.Header;
					}
					else if (view.GetType().Name.Contains("BarV"))
					{
						section.HeaderText = view.GetType().Name.Replace("BarV", string.Empty);
					}

					if (!string.IsNullOrEmpty(sideBarAttribute.Logo))
					{
						var bitmap = new BitmapImage();
						bitmap.BeginInit();
						// new Uri(string) needs an absolute URI; a relative Logo value throws.
						bitmap.UriSource = new Uri(sideBarAttribute.Logo);
						bitmap.EndInit();

						section.Icon = bitmap;
					}
					else
					{
						var icon = FontAwesomeIcon.CircleOutline;
						if (!Enum.TryParse(sideBarAttribute.Icon, out icon))
						{
							// On failure, TryParse sets icon to the enum's default value, so the
							// fallback is assigned again.
							icon = FontAwesomeIcon.CircleOutline;
						}
						var color = "CornFlowerBlue";
						if (!string.IsNullOrEmpty(sideBarAttribute.Color))
						{
							color = sideBarAttribute.Color;
						}
						// A color string that ColorConverter cannot read makes it throw.
						Brush brush = new SolidColorBrush((Color) (ColorConverter.ConvertFromString(color)));
						section.Icon = ImageAwesome.CreateImageSource(icon, brush);
					}
					section.Tag = sideBarAttribute.SortOrder;
				}
			}
		}

		/// <summary>
		/// Captured by the CollectionChanged lambda so the static handler knows which region and
		/// menu it serves.
		/// </summary>
		private struct AdaptedRegionData
		{
			public readonly IRegion Region;
			public readonly MenuBar Control;

			public AdaptedRegionData(IRegion region, MenuBar control)
			{
				Region = region;
				Control = control;
			}
		}
	}
}
