/*
 * Backs the main account tab: it holds the login form state, signs in and out through the security
 * guard, and exposes commands that open the user, role and password views or rearrange panes.
 * Dependencies arrive in two ways. The constructor receives the security guard and the event
 * aggregator, while the other services are Unity-injected properties set after construction, so
 * the constructor can use only its parameters. Aggregator events keep the tab in step with changes
 * made elsewhere: they re-read permissions when the user changes and log out on an application
 * log-off event. Login and logout both write the remembered-credential fields of the configuration
 * manager.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

namespace Grassland.Account
{
    public class MainTabVM: NotificationObject
    {
        Validator validator;

        [Dependency]
        public ValidatorFactory ValidationService { get; set; }
        protected Validator Validator
        {
            // The validator is built on first read, not in the constructor, because
            // ValidationService is property-injected and is still null while the constructor runs.
            // GetType() gives a derived view model the rules of its own runtime type.
            get { return validator ?? (validator = ValidationService.CreateValidator(GetType())); }
            set { validator = value; }
        }

        /// <summary>
        /// Validates the whole object on every call, then keeps only the messages whose key matches
        /// the column name and joins them with no separator. For example, the messages "Required"
        /// and "Too short" give "RequiredToo short".
        /// </summary>
        public string this[string columnName]
        {
            get 
            {
                var errors = Validator
                     .Validate(this)
                     .Where(x => x.Key == columnName)
                     .Select(x=>x.Message)
                     .ToList();
                if (errors.Count > 0)
                {
                    var error = string.Empty;
                    errors.ForEach(x => error += x);
                    return error;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public bool IsValid
        {
            get
            {
                // True only when validating the whole object yields no results at all; CanLogIn
                // uses it as the enabling condition for LogInCommand.
                return !Validator.Validate(this).Any();
            }
        }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }
        [Dependency]
        public Infrastructure.Navigation.GrasslandNavigationService NavigationService { get; set; }
        [Dependency]
        public Foundation.IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }

        /// <summary>
        /// Takes the initial login state from a principal that is already present, so a session
        /// signed in before this view model exists shows as logged in with its permissions.
        /// </summary>
        public MainTabVM(IGrasslandSecurityGuard securityGuard, Microsoft.Practices.Prism.Events.IEventAggregator eventService)
        {
            if (securityGuard.UserPrincipal != null)
            {
                LoggedIn = true;
                UserName = securityGuard.CurrentUser;
                canCreateUser = securityGuard.Authorized("AddNewUser");
                canUpdateRole = securityGuard.Authorized("ChangeRole");
            }

            // The true argument asks Prism to keep a strong reference to this handler. The
            // permission flags are re-read here because otherwise they keep the values read at
            // construction.
            eventService.GetEvent<Infrastructure.Event.UserChangeEvent>().Subscribe(x =>
                {
                    this.RaisePropertyChanged(() => CanArrangeView);
                    canCreateUser = securityGuard.Authorized("AddNewUser");
                    canUpdateRole = securityGuard.Authorized("ChangeRole");
                }
                , true);

            // Pane availability is computed by the navigation service, so raising the notification
            // is all that is needed here.
            eventService.GetEvent<Infrastructure.Event.PaneViewUpdate>().Subscribe(x => { this.RaisePropertyChanged(() => CanArrangeView); });

            // A log-off raised elsewhere takes the same path as LogOutCommand, including the
            // LogoffApplication check.
            eventService.GetEvent<Infrastructure.Navigation.LogOffApplicationEvent>().Subscribe(x =>
                LogOut()
                );
        }
        bool loggedIn;
        public bool LoggedIn
        {
            get { return loggedIn; }
            // Also notifies LoggedOut and CanArrangeView, which have no setters of their own, so
            // bindings to them refresh when the login state flips.
            set
            {
                loggedIn = value;
                this.RaisePropertyChanged(() => LoggedIn);
                this.RaisePropertyChanged(() => LoggedOut);
                this.RaisePropertyChanged(() => CanArrangeView);
            }
        }
        public bool LoggedOut
        {
            get { return !loggedIn; }
        }
        string user;
        public string User
        {
            get { return user; }
            set
            {
                user = value;
                this.RaisePropertyChanged(() => User);
            }
        }
        string password;
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                this.RaisePropertyChanged(() => Password);
            }
        }
        /// <summary>
        /// A plain auto-property with no change notification; LogIn reads it only to decide whether
        /// to remember the credentials.
        /// </summary>
        public bool KeepLogIn { get; set; }
        string userName;
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                this.RaisePropertyChanged(() => UserName);
            }
        }
        DelegateCommand logInCommand;
        public ICommand LogInCommand
        {
            get { return logInCommand ?? (logInCommand = new DelegateCommand(LogIn, CanLogIn)); }
        }
        private void LogIn()
        {
            // On success, User keeps the typed text, while UserName shows the guard's CurrentUser
            // instead.
            if (SecurityGuard.Authenticate(User, Password))
            {
                LoggedIn = true;
                UserName = SecurityGuard.CurrentUser;

                // Credentials are only assigned to the configuration manager here; this method
                // never calls Save.
                if (KeepLogIn)
                {
                    ConfigurationManager.KeepLogIn = true;
                    ConfigurationManager.User = User;
                    ConfigurationManager.Password = Password;
                }

                InteractionService.Raise(new Notification { Title = "Information", Content = string.Format("Welcome, {0}", User) });
            }
            else
            {
                InteractionService.Raise(new Notification { Title = "Error", Content = "Invalid User or Password." });
            }
            // Raised on both outcomes because IsAdministrator is computed from the guard's
            // principal, not stored.
            this.RaisePropertyChanged(() => IsAdministrator);
        }
        private bool CanLogIn()
        {
            return IsValid;
        }

        DelegateCommand logOutCommand;
        public ICommand LogOutCommand
        {
            get { return logOutCommand ?? (logOutCommand = new DelegateCommand(LogOut, CanLogOut)); }
        }
        private void LogOut()
        {
            // When LogoffApplication returns false, the whole logout is skipped and every field
            // keeps its current value.
            if (NavigationService.LogoffApplication())
            {
                SecurityGuard.Logout();

                // Shown before UserName is cleared below, so the message still carries the name.
                InteractionService.Raise(new Notification { Title = "Information", Content = string.Format("{0} has logged out", UserName) });

                LoggedIn = false;
                User = string.Empty;
                Password = string.Empty;
                UserName = string.Empty;
                // Clears the remembered credentials that LogIn wrote when KeepLogIn was set.
                ConfigurationManager.KeepLogIn = false;
                ConfigurationManager.User = null;
                ConfigurationManager.Password = null;
                this.RaisePropertyChanged(() => IsAdministrator);
            }
        }
        private bool CanLogOut()
        {
            return true;
        }
        [Dependency]
        public IServiceBase<User> Users { get; set; }

        DelegateCommand changePasswordCommand;
        public ICommand ChangePasswordCommand
        {
            get { return changePasswordCommand ?? (changePasswordCommand = new DelegateCommand(ChangePassword, CanChangePassword)); }
        }
        private void ChangePassword()
        {
            // SingleOrDefault throws if more than one user has this username. When no user
            // matches, navigation still happens, but without an id parameter.
            var user = Users.GetCollection().SingleOrDefault(x => x.Username == UserName);

            var uri = new Microsoft.Practices.Prism.UriQuery();
            if (user != null)
            {
                uri.Add("id", user.Id.ToString());
            }

            NavigationService.RequestNavigateAction(typeof(Account.ChangePasswordV), uri);
        }
        private bool CanChangePassword()
        {
            return true;
        }
        public bool IsAdministrator
        {
            get
            {
                // False when nobody is signed in; otherwise it asks the principal for the
                // Administrator role on every read.
                return SecurityGuard.UserPrincipal != null ? SecurityGuard.UserPrincipal.IsInRole("Administrator") : false;
            }
        }

        DelegateCommand viewUserCommand;
        public ICommand ViewUsersCommand
        {
            get { return viewUserCommand ?? (viewUserCommand = new DelegateCommand(ViewUsers, CanViewUsers)); }
        }
        private void ViewUsers()
        {
            NavigationService.RequestNavigateData(typeof(Account.UsersV), Infrastructure.DisplayMode.View);
        }

        private bool CanViewUsers()
        {
            return true;
        }
        DelegateCommand createUserCommand;
        public ICommand CreateUserCommand
        {
            get { return createUserCommand ?? (createUserCommand = new DelegateCommand(CreateUser, CanCreateUser)); }
        }
        private void CreateUser()
        {
            // History is cleared before navigating here and in UpdateRole, but not in the other
            // navigation commands.
            NavigationService.ClearHistory();

            var uri = new Microsoft.Practices.Prism.UriQuery();
            // The new=new query pair goes to the target view, where ChangePassword sends an id
            // pair instead.
            uri.Add("new", "new");

            NavigationService.RequestNavigateAction(typeof(Account.UserNewV), uri);
        }
        /// <summary>
        /// Cached at construction and on UserChangeEvent instead of being asked of the guard on
        /// every CanExecute check; canUpdateRole follows the same pattern.
        /// </summary>
        bool canCreateUser;
        private bool CanCreateUser()
        {
            return canCreateUser;
        }

        DelegateCommand updateRoleCommand;
        public ICommand UpdateRoleCommand
        {
            get { return updateRoleCommand ?? (updateRoleCommand = new DelegateCommand(UpdateRole, CanUpdateRole)); }
        }
        private void UpdateRole()
        {
            NavigationService.ClearHistory();
            NavigationService.RequestNavigateData(typeof(Account.UsersV), DisplayMode.Edit);
        }

        bool canUpdateRole;
        private bool CanUpdateRole()
        {
            return canUpdateRole;
        }

        [Dependency]
        public IRegionManager RegionManager { get; set; }

        DelegateCommand maxUpCommand;
        public ICommand MaxUpCommand
        {
            get { return maxUpCommand ?? (maxUpCommand = new DelegateCommand(MaxUp, CanMaxUp)); }
        }
        private void MaxUp()
        {
            NavigationService.ArrangeView(Infrastructure.Navigation.PaneView.MaxDown);            
        }
        private bool CanMaxUp()
        {
            return true;
        }

        DelegateCommand maxDownCommand;
        public ICommand MaxDownCommand
        {
            get { return maxDownCommand ?? (maxDownCommand = new DelegateCommand(MaxDown, CanMaxDown)); }
        }
        private void MaxDown()
        {
            NavigationService.ArrangeView(Infrastructure.Navigation.PaneView.Combine);            
        }
        private bool CanMaxDown()
        {
            return true;
        }

        DelegateCommand combineCommand;

        public ICommand CombineCommand
        {
            get { return combineCommand ?? (combineCommand = new DelegateCommand(Combine, CanCombine)); }
        }
        private void Combine()
        {
            NavigationService.ArrangeView(Infrastructure.Navigation.PaneView.MaxUp);
        }
        private bool CanCombine()
        {
            return true;
        }
        public bool CanArrangeView
        {
            // Re-read from the navigation service on each access; PaneViewUpdate, UserChangeEvent
            // and the LoggedIn setter raise its change notification.
            get { return NavigationService.CanArrangeView(); }
        }
        public bool OnlineResourceEnable
        {
            get
            {
                return true;
            }
        }
        UserControl onlineResourcesView;
        [Dependency]
        public IUnityContainer Container { get; set; }
        public UserControl OnlineResourcesView
        {
            // Resolved from the container on first read, and the same control instance is returned
            // on every later read.
            get { return onlineResourcesView ?? (onlineResourcesView = Container.Resolve<Account.OnlineResourceV>()); }
        }
    }
}
