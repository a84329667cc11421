// Stand-in for Odyssey.Controls' OutlookBar: an items control whose items are its Sections, one of
// them selected (a removed section is unselected); changing the selection raises SelectedSectionChanged.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Odyssey.Controls
{
    public class OutlookSection : HeaderedContentControl
    {
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            "Image", typeof(ImageSource), typeof(OutlookSection));

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }

    public class OutlookBar : HeaderedItemsControl
    {
        public static readonly RoutedEvent SelectedSectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedSectionChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<OutlookSection>), typeof(OutlookBar));

        public static readonly DependencyProperty SelectedSectionProperty = DependencyProperty.Register(
            "SelectedSection", typeof(OutlookSection), typeof(OutlookBar),
            new PropertyMetadata(null, (d, e) => ((OutlookBar)d).OnSelectedSectionChanged((OutlookSection)e.OldValue, (OutlookSection)e.NewValue)));

        private readonly ObservableCollection<OutlookSection> sections = new ObservableCollection<OutlookSection>();

        public OutlookBar()
        {
            ItemsSource = sections;
            sections.CollectionChanged += (s, e) =>
            {
                if (SelectedSection != null && !sections.Contains(SelectedSection))
                    SelectedSection = null;
            };
        }

        public event RoutedPropertyChangedEventHandler<OutlookSection> SelectedSectionChanged
        {
            add { AddHandler(SelectedSectionChangedEvent, value); }
            remove { RemoveHandler(SelectedSectionChangedEvent, value); }
        }

        public Collection<OutlookSection> Sections
        {
            get { return sections; }
        }

        public OutlookSection SelectedSection
        {
            get { return (OutlookSection)GetValue(SelectedSectionProperty); }
            set { SetValue(SelectedSectionProperty, value); }
        }

        /// <summary>The selected section's index in Sections, -1 when none is selected.</summary>
        public int SelectedSectionIndex
        {
            get { return SelectedSection == null ? -1 : sections.IndexOf(SelectedSection); }
            set { SelectedSection = value >= 0 && value < sections.Count ? sections[value] : null; }
        }

        private void OnSelectedSectionChanged(OutlookSection oldValue, OutlookSection newValue)
        {
            RaiseEvent(new RoutedPropertyChangedEventArgs<OutlookSection>(oldValue, newValue, SelectedSectionChangedEvent));
        }
    }
}
