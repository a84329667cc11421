namespace Grassland.Infrastructure
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Text box for looking an entity up; KeyBinding holds the key of the entity found (bound two
    /// way, so an EntitySearchExtension targeting this box follows it).
    /// </summary>
    public class SearchEntityTextBox : TextBox
    {
        public static readonly DependencyProperty KeyBindingProperty = DependencyProperty.Register(
            "KeyBinding", typeof(object), typeof(SearchEntityTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object KeyBinding
        {
            get { return GetValue(KeyBindingProperty); }
            set { SetValue(KeyBindingProperty, value); }
        }
    }

    /// <summary>The search box of lists and menus.</summary>
    public class SearchTextBox : TextBox
    {
    }
}
