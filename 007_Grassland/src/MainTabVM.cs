/*
 * View model for the main ribbon tab. The constructor builds the tab's group list from
 * MainTabService and subscribes to user-change, pane-update and log-off events so that bound state
 * refreshes when other parts of the app change the session or layout. Commands cover logging in
 * and out, user and role management, pane arrangement and support. Login and logout both recompute
 * the three authorization flags from SecurityGuard afterwards. Because the [Dependency] members
 * are set by Unity after construction, the constructor touches them only inside event handlers
 * that run later.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Management;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using FontAwesome.WPF;
using Grassland.Applications;
using Grassland.Business;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Navigation;
using GrasslandUpdate.Business.DXLDomain;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

#pragma warning restore
namespace Grassland
{
	[QuickPropertyChanged]
	public class MainTabVM : NotificationObject, INotifyPropertyChangedAmendment
	{
		/// <summary>
		/// Cached validator, created on first use by the Validator property.
		/// </summary>
		private Validator validator;

		[Dependency]
		public ValidatorFactory ValidationService { get; set; }

		protected Validator Validator
		{
			// Built lazily for the runtime type, so ValidationService must be injected before the
			// first validation. Assigning null through the setter makes the next read rebuild it.
			get => validator ?? (validator = ValidationService.CreateValidator(GetType()));

			set => validator = value;
		}

		private MainTabService mainTabService;

		private List<TabActionGroup> actionGroups;

		[Dependency]
		public GrasslandInteractionService InteractionService { get; set; }

		[Dependency]
		public GrasslandNavigationService NavigationService { get; set; }

		[Dependency]
		public ILocalSettingsManager LocalSettingsManager { get; set; }

		[Dependency]
		public IGrasslandSecurityGuard SecurityGuard { get; set; }

		bool canUpdateRoleRule;

		bool canViewUsersRule;

		bool canCreateUserRule;

		[RaiseChanged()]
		public bool CanUpdateRoleRule
		{
			get => canUpdateRoleRule;

			set
			{
				// The old value is read before assignment so that both old and new values reach
				// NotificationAmender. The last argument re-reads the property after the store.
				var old = CanUpdateRoleRule;
				canUpdateRoleRule = value;
				NotificationAmender<MainTabVM>.OnQuickPropertyChanged(this, "CanUpdateRoleRule", old, value, CanUpdateRoleRule);
			}
		}

		[RaiseChanged()]
		public bool CanViewUsersRule
		{
			get => canViewUsersRule;

			set
			{
				var old = CanViewUsersRule;
				canViewUsersRule = value;
				NotificationAmender<MainTabVM>.OnQuickPropertyChanged(this, "CanViewUsersRule", old, value, CanViewUsersRule);
			}
		}

		[RaiseChanged()]
		public bool CanCreateUserRule
		{
			get => canCreateUserRule;

			set
			{
				var old = CanCreateUserRule;
				canCreateUserRule = value;
				NotificationAmender<MainTabVM>.OnQuickPropertyChanged(this, "CanCreateUserRule", old, value, CanCreateUserRule);
			}
		}

		/// <summary>
		/// Computed with no setter, so nothing raises it automatically. LogIn and LogOut raise it
		/// by name after updating the three flags.
		/// </summary>
		public bool ViewAuthorizationPanel => CanUpdateRoleRule || CanViewUsersRule || CanCreateUserRule;

		public List<object> TabGroups { get; set; }

		public ImageSource UserIcon { get; set; }

		public ImageSource CreateUserIcon { get; set; }

		public ImageSource ManageRoleIcon { get; set; }

		public ImageSource SupportIcon { get; set; }

		public ImageSource SuggestionIcon { get; set; }

		public ImageSource LockIcon { get; set; }

		public ImageSource UnlockIcon { get; set; }

		public ImageSource KeyIcon { get; set; }

		public MainTabVM(IEventAggregator eventService, MainTabService mainTabService)
		{
			this.mainTabService = mainTabService;

			// Refreshes CanArrangeView and the canCreateUser/canUpdateRole fields behind the
			// command CanExecute checks. LoggedIn is set to true only when the principal has a
			// non-empty name; this handler never sets it to false.
			eventService.GetEvent<UserChangeEvent>().Subscribe(x =>
			{
				RaisePropertyChanged(() => CanArrangeView);
				canCreateUser = SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(y => y.User.Create));
				canUpdateRole = SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(y => y.User.ChangeRole));

				if (SecurityGuard.UserPrincipal != null && !string.IsNullOrEmpty(SecurityGuard.UserPrincipal.Identity.Name))
				{
					LoggedIn = true;
					UserName = SecurityGuard.CurrentUser;
				}
			});

			eventService.GetEvent<PaneViewUpdate>().Subscribe(x => { RaisePropertyChanged(() => CanArrangeView); });

			eventService
				.GetEvent<LogOffApplicationEvent>()
				.Subscribe(x => { LogOut(); });

			// Starts as a copy of RibbonGroups; the merged action groups are appended after it.
			TabGroups = mainTabService
				.RibbonGroups
				.ToList();

			// Merges action groups from every action by header. For example, two actions that each
			// have an "Edit" group with 2 and 3 actions become one "Edit" TabActionGroup holding
			// all 5 actions, in source order.
			var mainGroups = mainTabService
				.Actions
				.SelectMany(x => x.ActionGroups)
				.GroupBy(x => x.Header)
				.Select(x => new TabActionGroup
				{
					Header = x.Key,
					Actions = x.SelectMany(y => y.Actions).ToList()
				})
				.ToList();

			TabGroups.AddRange(mainGroups);
			// Kept so that RibbonGroups_CollectionChanged can rebuild TabGroups without
			// regrouping.
			actionGroups = mainGroups;

			// Subscribed after the initial build, so only later collection changes trigger a
			// rebuild.
			mainTabService.RibbonGroups.CollectionChanged += RibbonGroups_CollectionChanged;

			// The path is relative to the working directory. If the file is missing,
			// ShowPremiumSupport stays false. Deserialization errors propagate out of the
			// constructor.
			if (File.Exists("deliver.dxl"))
			{
				var serializer = new XmlSerializer(typeof(DXL));
				using (var reader = new StreamReader("deliver.dxl"))
				{
					var dxl = (DXL)serializer.Deserialize(reader);
					ShowPremiumSupport = !string.IsNullOrEmpty(dxl.Client);
				}
			}

			UserIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.User, Brushes.CornflowerBlue);
			CreateUserIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.UserPlus, Brushes.CornflowerBlue);
			ManageRoleIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Users, Brushes.CornflowerBlue);
			SupportIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.LifeRing, Brushes.LimeGreen);
			SuggestionIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Comment, Brushes.LimeGreen);
			LockIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Lock, Brushes.CornflowerBlue);
			UnlockIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.UnlockAlt, Brushes.CornflowerBlue);
			KeyIcon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Key, Brushes.CornflowerBlue);
		}

		/// <summary>
		/// Runs the full validation on every call, keeps the results whose key matches the column,
		/// and joins their messages with no separator. For example, "A" and "B" become "AB".
		/// Returns an empty string when nothing matches.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				var result = Validator
					.Validate(this)
					.Where(x => x.Key == columnName)
					.Select(x => x.Message)
					.ToList();

				if (result.Count > 0)
				{
					var error = string.Empty;
					result.ForEach(x => error += x);
					return error;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Validates the whole object on each read; CanLogIn relies on it.
		/// </summary>
		public bool IsValid => !Validator.Validate(this).Any();

		/// <summary>
		/// The event arguments are ignored. A new list is always built, RibbonGroups first and then
		/// the cached action groups, and it is assigned as a new reference before TabGroups is
		/// raised.
		/// </summary>
		private void RibbonGroups_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			TabGroups = mainTabService.RibbonGroups.Cast<object>().Concat(actionGroups).ToList();
			RaisePropertyChanged(() => TabGroups);
		}

		/// <summary>
		/// Plain auto-property with no change notification; it is set only in the constructor.
		/// </summary>
		public bool ShowPremiumSupport { get; set; }

		bool loggedIn;

		public bool LoggedIn
		{
			// When NoAuthentication is on, both LoggedIn and LoggedOut read false whatever the
			// field holds.
			get => NoAuthentication ? false : loggedIn;

			set
			{
				loggedIn = value;
				// LoggedOut and CanArrangeView are raised as well because they are read alongside
				// this state and have no setters of their own.
				RaisePropertyChanged(() => LoggedIn);
				RaisePropertyChanged(() => LoggedOut);
				RaisePropertyChanged(() => CanArrangeView);
			}
		}

		public bool LoggedOut => NoAuthentication ? false : !loggedIn;

		string user;

		public string User
		{
			get => user;

			set
			{
				user = value;
				RaisePropertyChanged(() => User);
			}
		}

		string password;

		public string Password
		{
			get => password;

			set
			{
				password = value;
				RaisePropertyChanged(() => Password);
			}
		}

		/// <summary>
		/// Read only after a successful authentication in LogIn.
		/// </summary>
		public bool KeepLogIn { get; set; }

		string userName;

		public string UserName
		{
			get => userName;

			set
			{
				userName = value;
				RaisePropertyChanged(() => UserName);
			}
		}

		#region Methods

		DelegateCommand logInCommand;

		public ICommand LogInCommand =>
			logInCommand ??
			(logInCommand = new DelegateCommand(LogIn, CanLogIn));

		/// <summary>
		/// On success, sets the login state and, if KeepLogIn is set, stores User and Password in
		/// local settings. The two WCF connection exceptions become a "Server not available"
		/// message, and any other exception propagates. The permission flags below are recomputed
		/// whenever no exception escapes, including after a rejected login or a server failure.
		/// </summary>
		private void LogIn()
		{
			try
			{
				if (SecurityGuard.Authenticate(User, Password))
				{
					LoggedIn = true;
					this.UserName = SecurityGuard.CurrentUser;
					if (KeepLogIn)
					{
						LocalSettingsManager.KeepLogIn = true;
						LocalSettingsManager.User = User;
						LocalSettingsManager.Password = Password;
					}

					InteractionService.Info($"Welcome, {User}");
				}
				else
				{
					InteractionService.Error("Invalid User or Password.");
				}
			}
			catch (CommunicationObjectFaultedException)
			{
				InteractionService.Error("Server not available.");
			}
			catch (EndpointNotFoundException)
			{
				InteractionService.Error("Server not available.");
			}

			// Role management requires both the Role.View and Role.Update rules.
			CanUpdateRoleRule = SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.Role.View)) && SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.Role.Update));
			CanCreateUserRule = SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.User.Create));
			CanViewUsersRule = SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.User.View));
			RaisePropertyChanged(() => IsAdministrator);
			RaisePropertyChanged(() => ViewAuthorizationPanel);
		}

		/// <summary>
		/// Enabled only while validation reports no errors.
		/// </summary>
		private bool CanLogIn()
		{
			return IsValid;
		}

		DelegateCommand logOutCommand;

		public ICommand LogOutCommand =>
			logOutCommand ??
			(logOutCommand = new DelegateCommand(LogOut, CanLogOut));

		/// <summary>
		/// Does nothing unless NavigationService.LogoffApplication returns true. The message uses
		/// UserName before it is cleared. The flags are recomputed after SecurityGuard.Logout so
		/// that they reflect the logged-out principal. This method also serves the
		/// LogOffApplicationEvent subscription.
		/// </summary>
		private void LogOut()
		{
			if (NavigationService.LogoffApplication())
			{
				InteractionService.Info($"{UserName} has logged out");
				SecurityGuard.Logout();
				LoggedIn = false;
				User = string.Empty;
				Password = string.Empty;
				UserName = string.Empty;
				LocalSettingsManager.KeepLogIn = false;
				LocalSettingsManager.User = null;
				LocalSettingsManager.Password = null;
				CanUpdateRoleRule = SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.Role.View)) && SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.Role.Update));
				CanCreateUserRule = SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.User.Create));
				CanViewUsersRule = SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.User.View));
				RaisePropertyChanged(() => IsAdministrator);
				RaisePropertyChanged(() => ViewAuthorizationPanel);
			}
		}

		private bool CanLogOut()
		{
			return true;
		}

		[Dependency]
		public IServiceBase<User> Users { get; set; }

		DelegateCommand changePasswordCommand;

		public ICommand ChangePasswordCommand =>
			changePasswordCommand ??
			(changePasswordCommand = new DelegateCommand(ChangePassword, CanChangePassword));

		/// <summary>
		/// Loads the whole user collection and matches it on UserName. SingleOrDefault throws if
		/// more than one user matches. If none match, navigation proceeds with no "id" parameter.
		/// </summary>
		private void ChangePassword()
		{
			var user = Users
				.GetCollection(null, null)
				.SingleOrDefault(x => x.Username == UserName);

			var uriQuery = new UriQuery();
			if (user != null)
			{
				uriQuery.Add("id", user.Id.ToString());
			}
			NavigationService.RequestNavigateAction(typeof(ChangePasswordV), uriQuery);
		}

		private bool CanChangePassword()
		{
			return true;
		}

		#region properties

		/// <summary>
		/// Single-user mode is never administrator. Client or standalone mode checks the principal
		/// for the "Administrator" role, giving false when the principal is null. Any other mode is
		/// always administrator. Example: IsSingleUser false, IsClient true, principal null gives
		/// false.
		/// </summary>
		public bool IsAdministrator => LocalSettingsManager.IsSingleUser ? false :
			   (LocalSettingsManager.IsClient || LocalSettingsManager.IsStandalone) ?
			   (SecurityGuard.UserPrincipal == null ? false : SecurityGuard.UserPrincipal.IsInRole("Administrator")) :
			   true;

		DelegateCommand viewUserCommand;

		public ICommand ViewUsersCommand =>
			viewUserCommand ??
			(viewUserCommand = new DelegateCommand(ViewUsers, CanViewUsers));

		private void ViewUsers()
		{
			NavigationService.RequestNavigateData(typeof(UsersV), Grassland.Infrastructure.DisplayMode.View);
		}

		private bool CanViewUsers()
		{
			return true;
		}

		DelegateCommand createUserCommand;

		public ICommand CreateUserCommand =>
			createUserCommand ??
			(createUserCommand = new DelegateCommand(CreateUser, CanCreateUser));

		/// <summary>
		/// Clears the navigation history first, then passes "new" so the target view is opened in
		/// creation mode.
		/// </summary>
		private void CreateUser()
		{
			NavigationService.ClearHistory();
			var uriQuery = new UriQuery();
			uriQuery.Add("new", "new");
			NavigationService.RequestNavigateAction(typeof(UserNewV), uriQuery);
		}

		/// <summary>
		/// Updated only by the UserChangeEvent handler; it is separate from CanCreateUserRule,
		/// which LogIn and LogOut set.
		/// </summary>
		bool canCreateUser;

		private bool CanCreateUser()
		{
			return canCreateUser;
		}

		DelegateCommand updateRoleCommand;

		public ICommand UpdateRoleCommand =>
			updateRoleCommand ??
			(updateRoleCommand = new DelegateCommand(UpdateRole, CanUpdateRole));

		private void UpdateRole()
		{
			NavigationService.ClearHistory();
			NavigationService.RequestNavigateData(typeof(RoleCollectionView), Grassland.Infrastructure.DisplayMode.Edit);
		}

		bool canUpdateRole;

		private bool CanUpdateRole()
		{
			return canUpdateRole;
		}

		#endregion

		[Dependency]
		public IRegionManager RegionManager { get; set; }

		DelegateCommand maxUpCommand;

		public ICommand MaxUpCommand =>
			maxUpCommand ??
			(maxUpCommand = new DelegateCommand(MaxUp, CanMaxUp));

		private void MaxUp()
		{
			NavigationService.ArrangeView(PaneView.MaxDown);
		}

		/// <summary>
		/// Asked of NavigationService on every read. It is re-raised on user change, pane update
		/// and LoggedIn changes so that bindings re-query it.
		/// </summary>
		public bool CanArrangeView => NavigationService.CanArrangeView();

		private bool CanMaxUp()
		{
			return true;
		}

		DelegateCommand maxDownCommand;

		public ICommand MaxDownCommand =>
			maxDownCommand ??
			(maxDownCommand = new DelegateCommand(MaxDown, CanMaxDown));

		private void MaxDown()
		{
			NavigationService.ArrangeView(PaneView.MaxUp);
		}

		private bool CanMaxDown()
		{
			return true;
		}

		DelegateCommand combineCommand;

		public ICommand CombineCommand =>
			combineCommand ??
			(combineCommand = new DelegateCommand(Combine, CanCombine));

		private void Combine()
		{
			NavigationService.ArrangeView(PaneView.Combine);
		}

		private bool CanCombine()
		{
			return true;
		}

		public bool NoAuthentication
		{
			get { return LocalSettingsManager.NoAuthentication; }
		}

		[Dependency]
		public IUnityContainer Container { get; set; }

		UserControl onlineResourcesView;

		/// <summary>
		/// Returns null whenever ShowOnlineResource is off. The view is resolved from the container
		/// once and cached, so switching the setting off and on returns the same instance.
		/// </summary>
		public UserControl OnlineResourcesView
		{
			get
			{
				if (!LocalSettingsManager.ShowOnlineResource)
				{
					return null;
				}

				return onlineResourcesView ??
					(onlineResourcesView = Container.Resolve<OnlineResourceV>());
			}
		}

		DelegateCommand supportCommand;

		public ICommand SupportCommand =>
			supportCommand ??
			(supportCommand = new DelegateCommand(Support, CanSupport));

		/// <summary>
		/// Opens a fixed address with the system's default handler through Process.Start.
		/// </summary>
		private void Support()
		{
			System.Diagnostics.Process.Start("http://support.vendor.example");
		}

		private bool CanSupport()
		{
			return true;
		}

		DelegateCommand feedbackCommand;

		public ICommand FeedbackCommand =>
			feedbackCommand ??
			(feedbackCommand = new DelegateCommand(feedback, CanFeedback));

		/// <summary>
		/// Resolves a new SupportView from the container on every invocation and shows it.
		/// </summary>
		private void feedback()
		{
			var feedback = Container.Resolve<SupportView>();
			feedback.Show();
		}

		private bool CanFeedback()
		{
			return true;
		}

		/// <summary>
		/// Raises change notification for an arbitrary property name given as a string.
		/// </summary>
		public virtual void OnPropertyChanged(string propertyName)
		{
			RaisePropertyChanged(propertyName);
		}

		/// <summary>
		/// Explicit interface member that hands ready-made event arguments to NotifyHelper instead
		/// of building them from a name.
		/// </summary>
		void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
		{
			NotifyHelper.RaiseArgEvent(this, args);
		}

		#endregion
	}
}
