/*
 * Asks for an access code to override price protection. The window binds to UserOverrideWM, and
 * accepting, through AcceptAccessCode or Enter in the password box, sets DialogResult to the
 * model's check. The check is true on a match with the configured ProtectionOverride value and
 * false otherwise.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Infrastructure;
using Grassland.Foundation;
using Grassland.Applications;
using ObsaLin.Common;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// Interaction logic for UserOverrideW.xaml
    /// </summary>
    public partial class UserOverrideW : Window
    {
        private UserOverrideWM VM;
        public UserOverrideW(UserOverrideWM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            this.VM = vm;
        }

        void AcceptAccessCode(object sender, RoutedEventArgs e)
        {
            // In WPF, assigning DialogResult closes a window shown with ShowDialog and hands this
            // value back to the caller.
            this.DialogResult = VM.CheckAccessCode();
        }

        private void PasswordBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Null sender and args are fine here because the handler uses neither.
                AcceptAccessCode(null, null);
            }
        }
    }

    public class UserOverrideWM : NotificationObject
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        /// <summary>
        /// Plain property without change notification; it is read only when the check runs.
        /// </summary>
        public string AccessCode { get; set; }
        /// <summary>
        /// Compares the entered code to the configured value with an exact, case-sensitive string
        /// match. It shows a success or error message before returning the result, which is always
        /// true or false.
        /// </summary>
        internal bool? CheckAccessCode()
        {
            var accessCode = ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Pricing.ProtectionOverride);
            var locVerificationSucceed = this.AccessCode == accessCode;
            if (locVerificationSucceed)
            {
                this.InteractionService.Success("Override price protection success.");
            }
            else
            {
                this.InteractionService.Error("Invalid access code.");
            }
            return locVerificationSucceed;
        }
    }
}
