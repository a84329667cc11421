/*
 * Loads one entity of type T when the view is navigated to, and submits it back to the injected
 * service on save. On navigation it stores the navigation service, fetches the item named by the
 * "id" parameter with the current includes, then hands itself to each action extension. Setting
 * Model raises change notifications for both Model and the derived Name. Saving serializes dynamic
 * data, submits the model, shows a message and publishes a refresh event only when no exception
 * reaches the catch.
 */
using System.Linq;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using Grassland.Infrastructure.Event;
using Grassland.Declarative;
using Grassland.Infrastructure;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Grassland.Applications.Properties;

namespace Grassland.Applications
{
    public class ActionVM<T> : ActionVM, INavigationAware where T : GrasslandEntity,new()
    {
        /// <summary>
        /// Backing cache for ItemName; it is filled from the display name of T on first read.
        /// </summary>
        private string itemName;
        /// <summary>
        /// include属性
        /// </summary>
        protected string[] includes;
        [Dependency]
        public IServiceBase<T> Service { get; set; }

        public virtual string ItemName
        {
            // A null or empty cache is refilled on each read, so setting ItemName to "" makes the
            // next read fall back to the type's display name.
            get { if (string.IsNullOrEmpty(itemName))
                { itemName = DisplayNameHelper.GetDisplayName(typeof(T)); }
                return itemName; }
            set { itemName = value;}
        }
        public IRegionNavigationService Navigation { get; set; }

        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
            Navigation = navigationContext.NavigationService;
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            Navigation = navigationContext.NavigationService;
            // A missing or empty "id" leaves Model as it was, so a fresh navigation keeps any
            // earlier item.
            string itemId = navigationContext.Parameters["id"];
            if (!string.IsNullOrEmpty(itemId))
            {

                Model = Service.GetItem(itemId, includes);
            }
            // Extensions are attached after the load, so they can read the newly set Model through
            // this view model.
            if (ActionExtensions!=null&&ActionExtensions.Any())
            {
                ActionExtensions.ForEach(x => x.SetViewModel(this));
            }
        }

        T model;
        public virtual T Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
                RaisePropertyChanged(() => Model);
                // Name is computed from Model and has no setter, so its notification must be
                // raised here.
                RaisePropertyChanged(() => Name);
            }
        }

        public virtual string Name
        {
            get { return ItemIdentifierHelper.GetIdentifier(Model); }
        }

        public virtual bool SaveOperation()
        {
            try
            {
                ExceptionManager.Process(() =>
               {
                   // Dynamic data of an extensible model is serialized before the model is handed
                   // to Submit.
                   if (Model is IExtensible)
                   {
                       (Model as IExtensible).Dynamic.Serialize();
                   }
                   // Model becomes whatever Submit returns, which raises the Model and Name
                   // notifications again.
                   Model = Service.Submit(Model);
                   InteractionService.Success(string.Format(Properties.Resources.Ntfcn_Update_Title, ItemIdentifier(Model)),
                            string.Format(Properties.Resources.Ntfcn_Update_Title, ItemName));
               }, "GrasslandPolicy");
            }
            catch 
            {
                // Reached only when an exception escapes ExceptionManager.Process; the refresh
                // event below is then skipped.
                InteractionService.Error(string.Format(Properties.Resources.Ntfcn_ErrorCreateUpdateDelete_Content,
                        ItemIdentifier(Model)), Properties.Resources.Ntfcn_ErrorCreateUpdateDelete_Title);
                return false;
            }
            // Subscribers get the model returned by the service, not the one that was sent.
            EventService.GetEvent<RefreshEvent<T>>().Publish(Model);
            return true;
        }

        public virtual string ItemIdentifier(T item)
        {
            return ItemIdentifierHelper.GetIdentifier(item);
        }
    }
}
