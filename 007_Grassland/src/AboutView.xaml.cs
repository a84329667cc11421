/*
 * Shows the about window bound to a ready-made AboutViewModel, and opens any hyperlink the user
 * clicks by starting a process for the link's absolute URI.
 */
namespace Grassland
{
    using System;
    using System.Windows;
    using System.Diagnostics;
    using System.Windows.Navigation;

    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView(AboutViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the routed event handled stops it from reaching further handlers.
            e.Handled = true;
        }
    }
}
