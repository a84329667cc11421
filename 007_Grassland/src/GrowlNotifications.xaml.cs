using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using Grassland.Infrastructure.Interaction;

namespace Grassland
{
    /// <summary>
    /// The toasts in the corner of the screen: each shows for a few seconds, at most four at a time.
    /// </summary>
    public partial class GrowlNotifications : Window
    {
        private const int MaxNotifications = 4;
        private readonly ObservableCollection<ToastNotification> notifications = new ObservableCollection<ToastNotification>();

        public GrowlNotifications()
        {
            InitializeComponent();
            notificationsControl.ItemsSource = notifications;
        }

        public void AddNotification(ToastNotification notification)
        {
            if (notifications.Count >= MaxNotifications)
            {
                notifications.RemoveAt(0);
            }
            notifications.Add(notification);
            if (!IsVisible)
            {
                Show();
            }

            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                notifications.Remove(notification);
                if (notifications.Count == 0)
                {
                    Hide();
                }
            };
            timer.Start();
        }
    }
}
