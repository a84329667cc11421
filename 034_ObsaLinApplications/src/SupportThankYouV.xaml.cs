/*
 * Code-behind for a thank-you control whose hyperlinks open their address outside the application.
 */
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;
namespace ObsaLin.Applications
{
    /// <summary>
    /// Interaction logic for SupportThankYouV.xaml
    /// </summary>
    public partial class SupportThankYouV : UserControl
    {
        public SupportThankYouV()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Passes the absolute URI to the operating system to open; setting Handled stops
            // further handling of the navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
