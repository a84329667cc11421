/*
 * Edits the set of role names assigned to a user, kept in Items as plain strings. Navigating to
 * the view refills Items from the model's Roles. Add opens the role list in select mode, and each
 * Role confirmed through the event aggregator is appended if its name is not already there. Remove
 * drops a name, and Accept sends the whole list to the security guard, shows a success message and
 * closes the view. Add and Remove are enabled only when the ChangeRole rule authorizes the current
 * user.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;
using System.Windows.Input;

namespace Grassland
{
    public class UserEditVM : GrasslandEditVM<User>
    {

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

        public UserEditVM(IEventAggregator eventService)
        {
            // Roles is named in the base class's includes, and OnNavigatedTo reads Model.Roles.
            includes = new string[] { "Roles" };
            eventService.GetEvent<ItemConfirmEvent<Role>>().Subscribe(RoleConfirmed);
        }

        /// <summary>
        /// Acts only while HandleEvent is true; a null Items is replaced through the setter so
        /// bindings see the new collection, and names already present are skipped, so confirming
        /// the same role twice adds it once.
        /// </summary>
        private void RoleConfirmed(Role item)
        {
            if (HandleEvent)
            {
                if (Items == null)
                {
                    Items = new ObservableCollection<string>();
                }

                if (!Items.Contains(item.Name))
                {
                    Items.Add(item.Name);
                }
            } 
        }

        private DelegateCommand addCommand;
        public ICommand AddCommand
        {
            get
            {
                return addCommand
                    ?? (addCommand = new DelegateCommand(Add, CanAdd));
            }
        }

        /// <summary>
        /// Opens the role list. New roles reach Items only through RoleConfirmed.
        /// </summary>
        private void Add()
        {
            NavigationService.RequestNavigateData(typeof(RoleCollectionView), DisplayMode.Select);
        }

        private bool CanAdd()
        {
            return SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.User.ChangeRole));
        }


        private DelegateCommand<string> removeCommand;
        public ICommand RemoveCommand
        {
            get
            {
                return removeCommand
                    ?? (removeCommand = new DelegateCommand<string>(Remove, CanRemove));
            }
        }

        private void Remove(string item)
        {
            if (Items.Contains(item))
            {
                Items.Remove(item);
            }
        }

        /// <summary>
        /// A null item disables the command before the authorization check is made.
        /// </summary>
        private bool CanRemove(string item)
        {
            if (item != null)
            {
                return SecurityGuard.Authorized(RuleSet<GrasslandAuthorizationRules>.Rule(x => x.User.ChangeRole));
            }

            return false;
        }

        /// <summary>
        /// The whole current list goes to AddUserToRole, so names removed in the editor are simply
        /// absent from it; the success message and closing only happen if that call returns without
        /// throwing.
        /// </summary>
        protected override void Accept()
        {
            //upsert users's role 
            SecurityGuard.AddUserToRole(Model.Username, Items.ToArray());
            InteractionService.Success(string.Format("User: {0}'s role updated ", Model.Username));

            NavigationService.RemoveActionView(this);
        }

        protected override bool CanAccept()
        {
            return true;
        }
        /// <summary>
        /// Items is cleared and refilled in place rather than replaced, so bindings keep the same
        /// collection; roles added but not accepted are lost on each navigation, and a null context
        /// leaves Items as it was.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (navigationContext != null)
            {
                Items.Clear();
                Model.Roles.Select(x => x.Name).ToList().ForEach(x =>
                    {
                        Items.Add(x);
                    }
                );
            }
        }
    }
}
