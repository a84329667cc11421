namespace Grassland
{
    using System.Windows;
    using System.Windows.Input;

    using Grassland.Foundation;
    using Grassland.Domain;
    using Grassland.Applications;
    using Grassland.Infrastructure;

    /// <summary>
    /// User presentaiton model
    /// </summary>
    /// <seealso cref="Grassland.Applications.GrasslandMenuVM{Grassland.Domain.User}" />
    public partial class UserMenuVM : GrasslandMenuVM<User>
    {
        #region Private Members 

        bool allow = false;
        bool deny = false;
        DelegateCommand resetPasswordCommand;
        DelegateCommand blockUnblockUserCommand;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="UserMenuVM"/> class.
        /// </summary>
        public UserMenuVM()
            : base(true)
        {
        }

        #region Public Properties 

        /// <summary>
        /// Gets or sets a value indicating whether [allow].
        /// </summary>
        /// <value><c>true</c> if [allow]; otherwise, <c>false</c>.</value>
        public bool Allow
        {
            // Allow is always the opposite of Deny. Both read the model's lock flag directly, so
            // views refresh only when PropertyChanged is raised.
            get { return !this.Model.IsLockedOut; }
            set { this.allow = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [deny].
        /// </summary>
        /// <value><c>true</c> if [deny]; otherwise, <c>false</c>.</value>
        public bool Deny 
        {
            get { return this.Model.IsLockedOut; }
            set { this.deny = value; }
        }
        #endregion

        #region Prism implementation 

        /// <summary>
        /// Called when [navigated to].
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Navigation may bring a different user. Raising both properties refreshes the access
            // state shown for that user.
            this.RaisePropertyChanged(() => this.Allow);
            this.RaisePropertyChanged(() => this.Deny);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets the reset password command.
        /// </summary>
        /// <value>The reset password command.</value>
        public ICommand ResetPasswordCommand 
        { 
            get 
            {
                // The command is created on first read, so every binding sees the same instance.
                // Whether it can run is decided by the security guard.
                return this.resetPasswordCommand ?? (this.resetPasswordCommand = new DelegateCommand(this.ResetPassword, this.CanResetPassword));
            }
            
        }

        void ResetPassword()
        {
            // With a null or empty username, nothing is reset and no message is shown.
            if (!string.IsNullOrEmpty(this.Model.Username))
            {
                this.SecurityGuard.ResetPassword(this.Model.Username);
                this.InteractionService.Info(string.Format("User: {0} reset password to {1:ddMMyyyy}", this.Model.Username, System.DateTime.Today));
            }
        }

        /// <summary>
        /// Gets the block unblock user command.
        /// </summary>
        /// <value>The block unblock user command.</value>
        public ICommand BlockUnblockUserCommand 
        { 
            get 
            {
                return this.blockUnblockUserCommand ?? (this.blockUnblockUserCommand = new DelegateCommand(this.BlockUnblockUser, this.CanBlockUnblockUser));
            }
        }

        void BlockUnblockUser()
        {
            // This toggles the flag: a locked account becomes unlocked, and an unlocked one
            // becomes locked. The change is submitted before the bindings and the message are
            // updated.
            this.Model.IsLockedOut = !this.Model.IsLockedOut;
            this.Service.Submit(this.Model);
          
            // Allow and Deny have no state of their own, so both must be raised again after the
            // flag flips, or the tab keeps showing the old state.
            this.RaisePropertyChanged(() => this.Allow);
            this.RaisePropertyChanged(() => this.Deny);

            this.InteractionService.Info(string.Format("{0} : {1}", "Access Changed", this.Model.Username));
        }

        bool CanBlockUnblockUser()
        {
            // Only staff holding the lock/unlock rule can run the block/unblock command.
            return this.SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.User.LockUnlockUser));
        }
        #endregion

        #region Private Methods

        bool CanResetPassword()
        {
            // Only staff holding the reset-password rule can run the reset command.
            return this.SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.User.ResetPassword));
        }

        #endregion

    }
}
