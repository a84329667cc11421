// Stand-in for the Extended WPF Toolkit (Xceed.Wpf.Toolkit): MessageBox, ChildWindow and its
// WindowContainer, and the SplitButton the project's XAML and code use.
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public enum WindowState { Closed, Open }

    public enum WindowStartupLocation { Center, Manual }

    /// <summary>Shows its message through the framework's message box.</summary>
    public class MessageBox : Control
    {
        public static MessageBoxResult Show(string messageText)
        {
            return System.Windows.MessageBox.Show(messageText);
        }
    }

    /// <summary>A window inside the page: shown while WindowState is Open, collapsed while Closed.</summary>
    public class ChildWindow : ContentControl
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            "Caption", typeof(string), typeof(ChildWindow));

        public static readonly DependencyProperty IsModalProperty = DependencyProperty.Register(
            "IsModal", typeof(bool), typeof(ChildWindow));

        public static readonly DependencyProperty WindowStartupLocationProperty = DependencyProperty.Register(
            "WindowStartupLocation", typeof(WindowStartupLocation), typeof(ChildWindow),
            new PropertyMetadata(WindowStartupLocation.Manual));

        public static readonly DependencyProperty WindowStateProperty = DependencyProperty.Register(
            "WindowState", typeof(WindowState), typeof(ChildWindow),
            new FrameworkPropertyMetadata(WindowState.Closed, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ChildWindow)d).ShowState()));

        public ChildWindow()
        {
            ShowState();
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>
        /// IsModal, Caption and WindowStartupLocation are only stored: nothing in this stub reads
        /// them. So no modal overlay, caption bar or centring appears, unlike the toolkit's
        /// ChildWindow.
        /// </summary>
        public bool IsModal
        {
            get { return (bool)GetValue(IsModalProperty); }
            set { SetValue(IsModalProperty, value); }
        }

        public WindowStartupLocation WindowStartupLocation
        {
            get { return (WindowStartupLocation)GetValue(WindowStartupLocationProperty); }
            set { SetValue(WindowStartupLocationProperty, value); }
        }

        public WindowState WindowState
        {
            get { return (WindowState)GetValue(WindowStateProperty); }
            set { SetValue(WindowStateProperty, value); }
        }

        private void ShowState()
        {
            Visibility = WindowState == WindowState.Open ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>A button with drop-down content, open while IsOpen.</summary>
    public class SplitButton : ContentControl
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            "DropDownContent", typeof(object), typeof(SplitButton));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(SplitButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        /// <summary>
        /// Setting IsOpen shows nothing here, because the stub has no template or pop-up. The
        /// toolkit's SplitButton opens DropDownContent in a pop-up and also raises a Click event.
        /// </summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
    }
}

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>Holds child windows.</summary>
    public class WindowContainer : Canvas
    {
    }
}
