/*
 * Forwards the window's activation and closing to the Prism INavigationAware callbacks of its
 * content's data context, so a view model shown here reacts as if navigated to or from.
 */
using Microsoft.Practices.Prism.Regions;
using System;
using System.Windows;

namespace Grassland
{
    /// <summary>
    /// Interaction logic for FullScreenW.xaml
    /// </summary>
    public partial class FullScreenW : Window
    {
        public FullScreenW()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Runs before base.OnClosed, and passes null as the navigation context.
            if ((this.Content as FrameworkElement).DataContext is INavigationAware)
            {
                ((this.Content as FrameworkElement).DataContext as INavigationAware).OnNavigatedFrom(null);
            }

            base.OnClosed(e);
        }
        protected override void OnActivated(EventArgs e)
        {
            // Activation recurs whenever the window regains focus, so OnNavigatedTo may run many
            // times.
            if ((this.Content as FrameworkElement).DataContext is INavigationAware)
            {
                ((this.Content as FrameworkElement).DataContext as INavigationAware).OnNavigatedTo(null);
            }

            base.OnActivated(e);
        }
    }
}
