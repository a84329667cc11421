using System.Windows;
using System.Windows.Controls;

namespace Grassland.Applications
{
    /// <summary>
    /// A titled frame around a block of a form; the title is the StoryTitle.
    /// </summary>
    public class StoryBorder : GroupBox
    {
        public static readonly DependencyProperty StoryTitleProperty =
            DependencyProperty.Register("StoryTitle", typeof(string), typeof(StoryBorder),
                new PropertyMetadata(null, (d, e) => ((StoryBorder)d).Header = e.NewValue));

        public string StoryTitle
        {
            get { return (string)GetValue(StoryTitleProperty); }
            set { SetValue(StoryTitleProperty, value); }
        }
    }
}
