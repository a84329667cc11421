/*
 * Lets a PasswordBox's Password be data-bound through the attached Password property. A change to
 * the attached property is written into the box, and the box's PasswordChanged event writes its
 * text back to the attached property. The private IsUpdating flag is true only while that
 * write-back runs, which stops the change callback from copying the same text into the box again.
 * Setting Attach to true subscribes the box to PasswordChanged, and false unsubscribes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace BradaFen.Grassland.Infrastructure
{
    /// <summary>
    /// Helper for passwordBox.
    /// </summary>
    public static class PasswordHelper
    {
        /// <summary>
        /// PasswordProperty
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
            "Password", typeof(string), typeof(PasswordHelper), new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        /// <summary>
        /// Enabled PasswordHelper.
        /// </summary>
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(bool), typeof(PasswordHelper), new PropertyMetadata(false, Attach));

        /// <summary>
        /// PasswordChanged sets this only around its own write-back, so OnPasswordPropertyChanged
        /// can tell a change typed into the box from one that arrives through a binding.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty = DependencyProperty.RegisterAttached(
            "IsUpdating", typeof(bool), typeof(PasswordHelper));

        /// <summary>
        /// Set the atached.
        /// </summary>
        /// <param name="dp"></param>
        /// <param name="value"></param>
        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        /// <summary>
        /// Get the attach.
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        /// <summary>
        /// Get Pass Word.
        /// </summary>
        /// <param name="dp"></param>
        /// <returns></returns>
        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        /// <summary>
        /// Set Pass word.
        /// </summary>
        /// <param name="dp"></param>
        /// <param name="value"></param>
        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        private static void OnPasswordPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            // The handler is detached before the write, so setting passwordBox.Password below does
            // not raise PasswordChanged back into this class. Re-adding it afterwards leaves one
            // subscription, whether or not Attach had already added one.
            passwordBox.PasswordChanged -= PasswordChanged;

            if (!(bool)GetIsUpdating(passwordBox))
            {
                passwordBox.Password = (string)e.NewValue;
            }
            passwordBox.PasswordChanged += PasswordChanged;
        }

        /// <summary>
        /// The subscription follows the Attach value: an old value of true removes the handler and
        /// a new value of true adds it, so true, false, true ends with one handler. Targets that
        /// are not a PasswordBox are ignored.
        /// </summary>
        private static void Attach(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            if (passwordBox == null) return;

            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }
            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            // Example: typing "a" raises PasswordChanged, the flag goes true, SetPassword stores
            // "a", and the callback sees the flag and leaves the box alone. The flag is then
            // cleared so later binding updates reach the box again.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }
    }
}
