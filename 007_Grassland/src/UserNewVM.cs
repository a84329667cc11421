/*
 * View model for creating a user. It builds a list of role names: Add opens the role collection in
 * select mode. Each Role confirmed through ItemConfirmEvent is then added to Items, but only while
 * HandleEvent is true. Remove drops a name from the list. Accept creates the account through
 * SecurityGuard, assigns every listed role, reports success and closes the view. If it fails, it
 * shows an error and the form stays open.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Regions;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Grassland.Infrastructure.Event;
using Grassland.Applications;
using System.Windows.Input;
using System.Linq;

namespace Grassland
{
    public class UserNewVM : GrasslandEditVM<User>
    {
        public UserNewVM(IEventAggregator eventService)
        {
            // The event subscription lives for the view model's lifetime, and the HandleEvent
            // check in RoleConfirmed decides whether a confirmation applies.
            eventService.GetEvent<ItemConfirmEvent<Role>>().Subscribe(RoleConfirmed);
        }

        private ObservableCollection<string> items = new ObservableCollection<string>();
        public ObservableCollection<string> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        private void RoleConfirmed(Role item)
        {
            if (HandleEvent)
            {
                // The Items setter accepts null, so the list is recreated before use.
                if (Items == null)
                    Items = new ObservableCollection<string>();

                // Names are kept unique: confirming "Admin" twice leaves one entry.
                if (!Items.Contains(item.Name))
                    Items.Add(item.Name);
            }
        }

        #region Add
        private DelegateCommand addCommand;

        public ICommand AddCommand
        {
            get
            {
                return addCommand ?? (addCommand = new DelegateCommand(Add, CanAdd));
            }
        }

        private void Add()
        {
            // Roles arrive later through ItemConfirmEvent<Role>, not as a return value of this
            // call.
            NavigationService.RequestNavigateData(typeof(RoleCollectionView), DisplayMode.Select);
        }

        private bool CanAdd()
        {
            return SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.User.ChangeRole));
        }
        #endregion

        #region Remove

        private DelegateCommand<string> removeCommand;
        public ICommand RemoveCommand
        {
            get
            {
                return removeCommand ?? (removeCommand = new DelegateCommand<string>(Remove, CanRemove));
            }
        }

        private void Remove(string item)
        {
            if (Items.Contains(item))
                Items.Remove(item);
        }

        private bool CanRemove(string item)
        {
            // A null parameter disables removal without checking authorization.
            if (item != null)
                return SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.User.ChangeRole));
            else
                return false;
        }
        #endregion

        protected override void Accept()
        {
            try
            {
                ExceptionManager.Process(() =>
                {
                    // Roles are assigned only after CreateUser returns true. An empty Items list
                    // passes an empty array.
                    if (SecurityGuard.CreateUser(Model.Username, Model.Password, Model.Email))
                    {
                        SecurityGuard.AddUserToRole(Model.Username, Items.ToArray());
                    }
                    else
                    {
                        // Throwing here treats a refused creation the same as any other error. If
                        // the exception escapes Process, the catch shows the error message.
                        throw new ApplicationException("Not able to create user.");
                    }

                    // The success message is inside the processed block, so it appears only after
                    // both security calls have returned.
                    InteractionService.Success(string.Format(Applications.Properties.Resources.Ntfcn_Create_Content, ItemIdentifier(Model)),
                        string.Format(Applications.Properties.Resources.Ntfcn_Create_Title, ItemName));
                }, "GrasslandPolicy");
            }
            catch
            {
                InteractionService.Error(string.Format(Applications.Properties.Resources.Ntfcn_ErrorCreateUpdateDelete_Content, ItemIdentifier(Model)), Applications.Properties.Resources.Ntfcn_ErrorCreateUpdateDelete_Title);

                // Returning here skips RemoveActionView, so the user can correct the form and try
                // again.
                return;
            }

            NavigationService.RemoveActionView(this);
        }

        protected override void Reject()
        {
            // The base rejection runs before the view is removed.
            base.Reject();

            NavigationService.RemoveActionView(this);
        }
    }
}
