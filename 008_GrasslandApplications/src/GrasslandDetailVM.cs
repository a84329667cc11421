/*
 * Provides the base for detail view models that show a single entity, which Prism navigation loads
 * by an "id" query parameter. Prism first calls IsNavigationTarget to decide whether an existing
 * instance already shows that id. Then OnNavigatedTo fetches the entity through the injected
 * service, but only if no model is loaded yet, and calls modelRetrieved so derived classes can
 * read the other parameters. ViewName combines the type's display name with the item's identifier
 * for use as a title.
 */
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;

namespace Grassland.Applications
{
    [LicenseCheck]

    public class GrasslandDetailVM<T> : NotificationObject, IConfirmNavigationRequest, INavigationAware where T : GrasslandEntity, new()
    {

        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        [Dependency]
        public IServiceBase<T> Service { get; set; }

        public IRegionNavigationService Navigation { get; set; }

        /// <summary>
        /// Passed with the id to Service.GetItem, letting derived classes choose which related data
        /// to load.
        /// </summary>
        protected String[] includes;

        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {

            if (navigationContext != null)
            {
                var id = navigationContext.Parameters["id"];
                // Without an id, this view model is never reused as the navigation target.
                if (!String.IsNullOrEmpty(id))
                {
                    if (Model != null)
                    {
                        if (Model is IId)
                        {
                            // Ids are compared as strings, so an id parameter of "7" matches a
                            // model whose Id is 7.
                            if ((Model as IId).Id.ToString() == id)
                                return true;
                        }
                    }
                }
            }
            return false;
        }
        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        { }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {

            if (navigationContext != null)
            {
                var id = navigationContext.Parameters["id"];
                if (!String.IsNullOrEmpty(id))
                {
                    // A view model that already holds a Model keeps it and does not reload from
                    // the service.
                    if (Model == null)
                    {
                        Model = Service.GetItem(id, includes);
                        modelRetrieved(navigationContext.Parameters);
                    }
                }
            }

        }

        protected virtual void modelRetrieved(UriQuery query) { }

        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Leaving this view is always allowed, with no confirmation step.
            continuationCallback.Invoke(true);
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
                this.RaisePropertyChanged(() => Model);
            }
        }

        String itemName;

        public virtual string ItemName
        {
            get
            {
                // Computed from T's display name on first read and cached, unless it was set
                // explicitly.
                if (String.IsNullOrEmpty(itemName))
                {
                    itemName = DisplayNameHelper.GetDisplayName(typeof(T));
                }
                return itemName;
            }
            set
            {
                itemName = value;
            }
        }

        public virtual String ItemIdentifier(T item)
        {
            return ItemIdentifierHelper.GetIdentifier(item);
        }

        public virtual String ViewName
        {
            get
            {
                if (Model != null)
                {
                    var identifier = ItemIdentifier(Model);
                    if (!String.IsNullOrEmpty(identifier))
                        return String.Format("{0} - {1}", ItemName, identifier);
                }
                // Used when there is no model or the identifier is empty. For example, an item
                // named "Customer" is shown as "Customer - New*".
                return String.Format("{0} - New*", ItemName);
            }
        }
    }
}
