/*
 * Runs a setup dialog around a wizard control, with the view model passed to the constructor as
 * its DataContext. Once the window has loaded, it inserts any extra pages from the optional
 * IWizardPages before the wizard's last item. Each extra page that is not already a WizardPage is
 * wrapped in a blank one. Moving forward or back around the culture page checks a checkbox to
 * decide whether the currency page is part of the path. Finish runs the view model's FinishCommand
 * first, then each extra page's Finish in list order.
 */
namespace ObsaLin.Applications
{
    using ObsaLin.Common;
    using Grassland.Enterprise.Common;
    using Grassland.Foundation;
    using Microsoft.Practices.Unity;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using Xceed.Wpf.Toolkit.Core;
    using Xceed.Wpf.Toolkit;
    using Grassland.Infrastructure;
    using Grassland.Enterprise.Domain;


    /// <summary>
    /// Interaction logic for CompanySetupWizard.xaml
    /// </summary>
    public partial class CompanySetupWizard : Window
    {
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Unity leaves an optional dependency null when nothing is registered for it, which is why
        /// both uses check for null first.
        /// </summary>
        [OptionalDependency]
        public IWizardPages WizardPages { get; set; }
        
        public CompanySetupWizard(CompanySetupWizardVM vm)
        {
            InitializeComponent();
            this.DataContext = vm;
            this.KeyUp += new KeyEventHandler(CompanySetupWizard_KeyUp);
            // Unity sets injected properties only after the constructor returns, so WizardPages
            // can't be read here; the Loaded handler runs later, when it is set.
            this.Loaded += new RoutedEventHandler(CompanySetupWizard_Loaded);
        }

        private void CompanySetupWizard_Loaded(object sender, RoutedEventArgs e)
        {
            if (WizardPages != null)
            {
                // Pages are copied to a list so that ForEach can run over them; each page is
                // inserted in list order.
                WizardPages.Pages.ToList().ForEach(
                    x =>
                    {
                        if (x is WizardPage)
                        {

                            // Inserting at Count - 1 keeps the wizard's existing last item at the
                            // end. For example, with five items each added page goes in at index
                            // 4, ahead of that last item. The wizard must already hold at least
                            // one item, or the index is -1.
                            wizard.Items.Insert(wizard.Items.Count - 1, x);    
                        }
                        else
                        {
                            // The wrapper copies Title, Description and DataContext from the
                            // control. The control must be a FrameworkElement, because the cast on
                            // the DataContext line is dereferenced without a check.
                            var page = new WizardPage()
                            {
                                Title = x.Title,
                                Description = x.Description,
                                Content = x,
                                DataContext = (x as FrameworkElement).DataContext,
                                PageType = WizardPageType.Blank
                            };
                            // The binding has no source of its own, so "CanNext" is read from the
                            // DataContext copied above; the wizard's Next stays disabled while
                            // that value is false.
                            page.SetBinding(WizardPage.CanSelectNextPageProperty, new System.Windows.Data.Binding("CanNext"));
                            wizard.Items.Insert(wizard.Items.Count - 1, page);
                        }
                        
                    });
            }
        }

        /// <summary>
        /// Records that S was the last key released outside a text field; the summary below
        /// describes how the sequence is reset.
        /// </summary>
        bool keyS = false;

        /// <summary>
        /// S then Z, released in that order outside a text box, sets DialogResult to true and closes the dialog
        /// without running Wizard_Finish. Any other key in between resets the sequence.
        /// </summary>
        void CompanySetupWizard_KeyUp(object sender, KeyEventArgs e)
        {
            // Keys typed into text and password boxes are skipped, so typing "sz" into a field
            // such as a name doesn't end the dialog.
            if (e.OriginalSource is System.Windows.Controls.Primitives.TextBoxBase || e.OriginalSource is PasswordBox)
            {
                return;
            }
            if(e.Key == Key.S)
            {
                keyS = true;
                return;
            }
            if (keyS && e.Key == Key.Z)
            {
                // Setting DialogResult closes the window only when it was opened with ShowDialog;
                // WPF throws otherwise.
                DialogResult = true;
                return;
            }
            if (keyS)
            {
                keyS = false;
            }

        }

        /// <summary>
        /// The view model's FinishCommand runs before any extra page's Finish, so the profile and
        /// user are handled first. An exception thrown there stops the extra pages from finishing.
        /// </summary>
        private void Wizard_Finish(object sender, RoutedEventArgs e)
        {
            (this.DataContext as CompanySetupWizardVM).FinishCommand.Execute(null);
            if (WizardPages != null)
            {
                WizardPages.Pages.ToList().ForEach(
                    x =>
                    {
                        x.Finish();
                    });
            }
        }

        private void Wizard_Next(object sender, CancelRoutedEventArgs e)
        {
            // The next page is picked when Next is pressed, so the checkbox state at that moment
            // decides the route. When the box is checked, the currency page comes next; otherwise
            // the wizard skips straight to the user account page.
            if (wizard.CurrentPage == culturePage)
            {
                if (chkDifferentSymbol.IsChecked == true)
                {
                    culturePage.NextPage = currencyPage;
                }
                else
                {
                    culturePage.NextPage = userAccount;    
                }
            }
            
        }

        private void wizard_Previous(object sender, CancelRoutedEventArgs e)
        {
            // This mirrors Wizard_Next, so Back from the user account returns to the same page
            // that led to it.
            if ( wizard.CurrentPage == userAccount)
            {
                if( chkDifferentSymbol.IsChecked == true)
                {
                    userAccount.PreviousPage = currencyPage;
                }
                else
                {
                    userAccount.PreviousPage = culturePage;
                }
            }
        }
    }
}
