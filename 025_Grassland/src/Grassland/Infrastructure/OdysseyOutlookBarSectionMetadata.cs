namespace Grassland.Infrastructure
{
    using System.Windows;
    using System.Windows.Media;
    using Odyssey.Controls;

    /// <summary>
    /// Represents the section metada to be used when a view is registered in the Prism container.
    /// </summary>
    /// <example>Container.RegisterType&lt;object, YourView&gt;("Specific name", new ContainerControlledLifetimeManager(), 
    ///                              new InjectionProperty("OdysseyOutlookBarSectionMetadata", 
    ///                              new OdysseyOutlookBarSectionMetadata
    ///                                                    {
    ///                                                        Header = "The section header", 
    ///                                                        Icon = new BitmapImage()
    ///                                                    }));
    /// </example> 
    public class OdysseyOutlookBarSectionMetadata : DependencyObject, IOdysseyOutlookBarSectionMetadata, IHeaderMetadata, IIconMetadata, ISortOrderMetadata
    {
        private const string HeaderPropertyName = "Header";

        private const string IconPropertyName = "Icon";

        private const string OdysseyOutlookBarSectionMetadataPropertyName = "OdysseyOutlookBarSectionMetadata";

        /// <summary>
        /// Header and Icon are dependency properties, while SortOrder is a plain auto-property that
        /// defaults to 0.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            HeaderPropertyName, typeof(string), typeof(OdysseyOutlookBarSectionMetadata));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            IconPropertyName, typeof(ImageSource), typeof(OdysseyOutlookBarSectionMetadata));
        
        /// <summary>
        /// Attached property owned by OutlookBar; SetMetadata stores an instance on any view and
        /// GetMetadata reads it back. The region adapter takes only Header and Icon from it, not
        /// SortOrder.
        /// </summary>
        public static readonly DependencyProperty OutlookBarMetadataProperty = DependencyProperty.RegisterAttached(
            OdysseyOutlookBarSectionMetadataPropertyName, typeof(OdysseyOutlookBarSectionMetadata), typeof(OutlookBar));

        /// <summary>
        /// Gets or sets the section header value.
        /// </summary>
        public string Header
        {
            get
            {
                return (string)GetValue(HeaderProperty);
            }

            set
            {
                SetValue(HeaderProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Section icon image.
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                return (ImageSource)GetValue(IconProperty);
            }

            set
            {
                SetValue(IconProperty, value);
            }
        }

        /// <summary>
        /// Assigns the metadata to the supplied dependency object.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="metadata">The metadata.</param>
        public static void SetMetadata(DependencyObject view, OdysseyOutlookBarSectionMetadata metadata)
        {
            view.SetValue(OutlookBarMetadataProperty, metadata);
        }

        /// <summary>
        /// Gets the metadata from the specified dependency object.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns></returns>
        public static OdysseyOutlookBarSectionMetadata GetMetadata(DependencyObject view)
        {
            // The as cast yields null when nothing is set or the value is of another type, so
            // callers must handle null.
            return view.GetValue(OutlookBarMetadataProperty) as OdysseyOutlookBarSectionMetadata;
        }

        /// <summary>
        /// Gets or sets the sort order metadata.
        /// </summary>
        public int SortOrder { get; set; }
    }
}
