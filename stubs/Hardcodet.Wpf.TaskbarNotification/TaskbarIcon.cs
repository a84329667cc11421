// Stand-in for Hardcodet's WPF NotifyIcon: a TaskbarIcon element that puts no icon in the system
// tray. It holds its IconSource, keeps the last balloon tip it was asked to show (as its ToolTip), and
// offers the TrayLeftMouseDown event; once disposed it shows no more balloons.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon { None, Info, Warning, Error }

    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register(
            "IconSource", typeof(ImageSource), typeof(TaskbarIcon));

        public static readonly RoutedEvent TrayLeftMouseDownEvent = EventManager.RegisterRoutedEvent(
            "TrayLeftMouseDown", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public ImageSource IconSource
        {
            get { return (ImageSource)GetValue(IconSourceProperty); }
            set { SetValue(IconSourceProperty, value); }
        }

        public event RoutedEventHandler TrayLeftMouseDown
        {
            add { AddHandler(TrayLeftMouseDownEvent, value); }
            remove { RemoveHandler(TrayLeftMouseDownEvent, value); }
        }

        public bool IsDisposed { get; private set; }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            if (IsDisposed) throw new ObjectDisposedException("TaskbarIcon");
            ToolTip = string.Format("{0} ({1}): {2}", title, symbol, message);
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
