/*
 * Code-behind for the about panel: it sets the injected view model as the data context and opens
 * clicked hyperlinks outside the app.
 */
using FileOrganizer.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace FileOrganizer
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : UserControl
    {
        public AboutView(AboutViewVM vm)
        {
            InitializeComponent();

            this.DataContext = vm;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The absolute URI is handed to the operating system, which opens it with its default
            // handler.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled keeps WPF from also trying to navigate within the control.
            e.Handled = true;
        }
    }
}
