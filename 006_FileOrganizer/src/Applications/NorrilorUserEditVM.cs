/*
 * Edits a NorrilorUser and adds a uniqueness check and login creation around the base save. For a
 * new model, preSave first looks up the username in Users and stops with an error if it is already
 * taken. It then runs the base save and, only if that save is accepted, calls
 * SecurityGuard.CreateUser with the entered Password and Email. The navigation and model overrides
 * only pass through to the base class.
 */
namespace FileOrganizer.Applications
{
    using FileOrganizer.Domains;
    using Grassland.Applications;
    using Grassland.Declarative;
    using Grassland.Domain;
    using Grassland.Foundation;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Practices.Unity;
    using System;
    using System.Linq;

    [QuickPropertyChanged, AutoCommands]
    public class NorrilorUserEditVM : WorkVM<NorrilorUser>
    {
        [Dependency]
        public IServiceBase<User> Users { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        protected override bool preSave(out bool isNew)
        {
            // The check runs only for a new model (Id 0). A null username is treated as empty, and
            // each single quote is doubled so that a name such as a'b stays inside the quoted
            // literal of the query.
            if (this.Model.Id == 0 && Users.GetCollection(string.Format("it.Username = '{0}'", (this.Model.Username ?? string.Empty).Replace("'", "''"))).Any())
            {
                // isNew is an out parameter, so it must be set on this early-return path as well.
                isNew = false;
                InteractionService.Error("Username already been used.");
                return false;
            }

            // The login is created only for a new user, and only once the base save accepts it.
            bool wasNew = this.Model.Id == 0;
            bool accepted = base.preSave(out isNew);
            if (accepted && wasNew)
            {
                SecurityGuard.CreateUser(this.Model.Username, this.Password, this.Email);
            }
            return accepted;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
        }

        protected override void modelCreated(Microsoft.Practices.Prism.UriQuery query)
        {
            base.modelCreated(query);
        }

        protected override void modelRetrieved(Microsoft.Practices.Prism.UriQuery query)
        {
            base.modelRetrieved(query);
        }
    }
}
