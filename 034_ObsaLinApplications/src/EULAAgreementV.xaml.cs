/*
 * Exposes acceptance of the agreement as a bindable Agreed flag, which starts false and mirrors a
 * check box. The check box is enabled only after the agreement text has been scrolled to its end.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObsaLin.Applications
{
    public partial class EULAAgreementV : UserControl
    {
        public static readonly DependencyProperty AgreedProperty =
    DependencyProperty.Register("Agreed", typeof(bool),
                                 typeof(EULAAgreementV),
                                     new UIPropertyMetadata(false));

        public bool Agreed
        {
            get { return (bool)GetValue(AgreedProperty); }
            set { SetValue(AgreedProperty, value); }
        }

        public EULAAgreementV()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Both handlers copy the check box state into Agreed, so either event on its own keeps the
        /// flag and the box in step.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
                this.Agreed = true;
            else this.Agreed = false;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
                this.Agreed = true;
            else this.Agreed = false;
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Requiring an offset above zero keeps the box disabled when no scrolling has happened
            // yet. Once the box is enabled, nothing here disables it again.
            if(sclAgreement.VerticalOffset > 0 &&
                sclAgreement.VerticalOffset >= sclAgreement.ExtentHeight - sclAgreement.ViewportHeight)
            {
                chkAgree.IsEnabled = true;
            }
        }
    }
}
