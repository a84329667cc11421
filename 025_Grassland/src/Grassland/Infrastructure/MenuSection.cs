/*
 * Defines an Expander that carries menu data in five dependency properties: a header string, an
 * icon image, child content, a notification object and a Show flag. Each CLR property only
 * forwards to GetValue or SetValue. Values set through XAML, bindings or styles bypass these
 * wrappers, so logic added to a setter would not run for them.
 */
namespace Grassland.Infrastructure
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class MenuSection : Expander
    {
        /// <summary>
        /// The registered names must match the wrapper property names so that XAML and bindings can
        /// find them. Every default is null except Show.
        /// </summary>
        public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register("HeaderText", typeof (string), typeof (MenuSection), new PropertyMetadata(null));
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof (ImageSource), typeof (MenuSection), new PropertyMetadata(null));
        public static readonly DependencyProperty ChildMenuProperty = DependencyProperty.Register("ChildMenu", typeof(object), typeof (MenuSection), new PropertyMetadata(null));
        /// <summary>
        /// Show defaults to true, so a section counts as shown unless something sets it to false.
        /// </summary>
        public static readonly DependencyProperty ShowProperty = DependencyProperty.Register("Show", typeof(bool), typeof(MenuSection), new PropertyMetadata(true));
        public static readonly DependencyProperty NotificationProperty = DependencyProperty.Register("Notification", typeof (object), typeof (MenuSection), new PropertyMetadata(null));

        public string HeaderText
        {
            get
            {
                return (string)GetValue(HeaderTextProperty);
            }

            set
            {
                SetValue(HeaderTextProperty, value);
            }
        }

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
        /// ChildMenu and Notification are typed object, so any content, such as a list of MenuItems
        /// or a TextBlock, is stored without conversion.
        /// </summary>
        public object ChildMenu
        {
            get
            {
                return GetValue(ChildMenuProperty);
            }

            set
            {
                SetValue(ChildMenuProperty, value);
            }
        }

        public bool Show
        {
            get
            {
                return (bool)GetValue(ShowProperty);
            }

            set
            {
                SetValue(ShowProperty, value);
            }
        }

        public object Notification
        {
            get
            {
                return GetValue(NotificationProperty);
            }

            set
            {
                SetValue(NotificationProperty, value);
            }
        }
    }
}
