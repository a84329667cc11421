using System.Windows;
using System.Windows.Media;
using Odyssey.Controls;

namespace Lanvaria.Presentation.Composite.Metadata {
	/// <summary>
	/// Provides attachable metadata for views that can be added to a container, like 
	/// the <see cref="Odyssey.Controls.OutlookBar"/>.
	/// </summary>
	public class OdysseyOutlookBarSectionMetadata : DependencyObject, IOdysseyOutlookBarSectionMetadata, IHeaderMetadata, IIconMetadata {
		/// <summary>
		/// Dependency property for the section <see cref="Header"/>.
		/// </summary>
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(HeaderPropertyName, typeof(string), typeof(OdysseyOutlookBarSectionMetadata));

		/// <summary>
		/// Name of the the <see cref="IconProperty"/>.
		/// </summary>
		private const string IconPropertyName = "Icon";

		/// <summary>
		/// Dependency property for the section <see cref="Icon"/>.
		/// </summary>
		public static readonly DependencyProperty IconProperty = DependencyProperty.Register(IconPropertyName, typeof(ImageSource), typeof(OdysseyOutlookBarSectionMetadata));

		/// <summary>
		/// Constants are compile-time values, so using them in the static registrations above does
		/// not depend on declaration order.
		/// </summary>
		private const string OdysseyOutlookBarSectionMetadataPropertyName = "OdysseyOutlookBarSectionMetadata";
		/// <summary>
		/// Gets or sets the header to show in the opening button of the <see cref="Odyssey.Controls.OutlookBar"/>.
		/// </summary>
		/// <value>The outlook bar section header value to display in the opening button..</value>
		public string Header {
			get {
				return (string)GetValue(HeaderProperty);
			}
			set {
				SetValue(HeaderProperty, value);
			}
		}
		/// <summary>
		/// Gets or sets the icon to show in the opening button of the <see cref="Odyssey.Controls.OutlookBar"/>.
		/// </summary>
		/// <value>The outlook bar section icon to display in the opening button.</value>
		public ImageSource Icon {
			get {
				return (ImageSource)GetValue(IconProperty);
			}
			set {
				SetValue(IconProperty, value);
			}
		}

		/// <summary>
		/// Used to assign a <see cref="OdysseyOutlookBarSectionMetadata"/> to a <see cref="DependencyObject"/>.
		/// </summary>
		/// <param name="view">The object to apply the <see cref="OdysseyOutlookBarSectionMetadata"/> to.</param>
		/// <param name="metadata">The <see cref="OdysseyOutlookBarSectionMetadata"/> to use.</param>
		public static void SetMetadata(DependencyObject view, OdysseyOutlookBarSectionMetadata metadata) {
			// Attaches one shared metadata object to a view; AddView reads it when the view is
			// first added to the bar.
			view.SetValue(OutlookBarMetadataProperty, metadata);
		}

		/// <summary>
		/// Gets the <see cref="OdysseyOutlookBarSectionMetadata"/> in the <see cref="DependencyObject"/>.
		/// </summary>
		/// <param name="view">The view to check for a <see cref="OdysseyOutlookBarSectionMetadata"/>.</param>
		/// <returns>Returns the <see cref="OdysseyOutlookBarSectionMetadata"/> in the <see cref="DependencyObject"/>, or null.</returns>
		public static OdysseyOutlookBarSectionMetadata GetMetadata(DependencyObject view) {
			// Returns null when nothing is attached or the value is of another type.
			return view.GetValue(OutlookBarMetadataProperty) as OdysseyOutlookBarSectionMetadata;
		}

		/// <summary>
		/// This attached property is registered with OutlookBar as owner but is set on the views
		/// themselves.
		/// </summary>
		public static readonly DependencyProperty OutlookBarMetadataProperty = DependencyProperty.RegisterAttached(OdysseyOutlookBarSectionMetadataPropertyName, typeof(OdysseyOutlookBarSectionMetadata), typeof(OutlookBar));

		private const string HeaderPropertyName = "Header";
	}
}
