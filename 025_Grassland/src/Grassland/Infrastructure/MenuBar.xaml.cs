/*
 * Code-behind for a side menu whose sections are menuList's items, exposed through Sections for
 * the region adapter. While a section's popup is open, the content of that section's ExpandSite is
 * moved into the popup's StackPanel, and it goes back when the popup closes. Checking one section
 * header collapses the other sections, except those whose Tag is "Filter".
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Grassland.Infrastructure.Utility;

namespace Grassland.Infrastructure
{
	/// <summary>
	///     Interaction logic for MenuBar.xaml
	/// </summary>
	public partial class MenuBar
	{
		public static readonly DependencyProperty CollapsedProperty =
			DependencyProperty.Register("Collapsed", typeof (bool), typeof (MenuBar),
			                            new PropertyMetadata(false));

		public bool Collapsed
		{
			get { return (bool) GetValue(CollapsedProperty); }
			set { SetValue(CollapsedProperty, value); }
		}

		public MenuBar()
		{
			InitializeComponent();

			DataContext = new MenuBarVSample();
		}

		private void popup_Closed(object sender, System.EventArgs e)
		{
			var popup = (Popup)sender;
			var sp = UIHelper.FindVisualChild<StackPanel>(popup.Child);
			// The moved content sits at index 1 and is removed before it goes back to ExpandSite,
			// because an element can have only one parent.
			var child = sp.Children.OfType<UIElement>().Skip(1).First() as ContentControl;
			sp.Children.RemoveAt(1);
			var te = UIHelper.FindVisualChild<ContentControl>(popup.PlacementTarget, "ExpandSite");
			te.Content = child;
		}

		private void popup_Opened(object sender, System.EventArgs e)
		{
			var popup = (Popup)sender;
			var te = UIHelper.FindVisualChild<ContentControl>(popup.PlacementTarget, "ExpandSite");
			var child = te.Content as UIElement;
			var sp = UIHelper.FindVisualChild<StackPanel>(popup.Child);
			// The count check keeps the content from being inserted twice; ExpandSite is cleared
			// first for the same one-parent reason.
			if (sp.Children.Count < 2)
			{
				te.Content = null;
				sp.Children.Insert(1, child);
			}
		}

		private void MenuSection_Expanded(object sender, RoutedEventArgs e)
		{
		}

		private void HeaderSite_Checked(object sender, RoutedEventArgs e)
		{
			var parent = menuList.Items.OfType<MenuSection>().Except(new List<MenuSection>() { ((ToggleButton)sender).Tag as MenuSection }).ToList();
			parent.Where(x => x.Tag != "Filter").ToList().ForEach(x => x.IsExpanded = false);
		}

		private void HeaderSite_MouseDown(object sender, MouseButtonEventArgs e)
		{
		}

		public ItemCollection Sections
		{
			get { return menuList.Items; }
		}

		private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (e.Source == sender)
                return;
			// Wheel input from inner elements scrolls this viewer directly: one notch down, with
			// Delta -120, moves offset 300 to 420.
			var sv = (ScrollViewer)sender;
			var offset = sv.VerticalOffset - e.Delta;
			sv.ScrollToVerticalOffset(offset);
		}

	}
}
