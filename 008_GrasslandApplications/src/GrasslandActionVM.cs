/*
 * View model for one entity of type T, which it loads by id when navigation brings the view in.
 * Unity injects the dependencies as properties. OnNavigatedTo fetches the entity through Service,
 * passing the includes array. Setting Model raises change notifications for both Model and Name,
 * because Name is derived from Model. IsNavigationTarget accepts a navigation only when the
 * current model's Id matches the requested id.
 */
using System.Windows.Forms;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using System;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Events;
using Grassland.Infrastructure.Navigation;
using Grassland.Declarative;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

namespace Grassland.Applications
{
    public class GrasslandActionVM<T> : NotificationObject, INavigationAware where T : GrasslandEntity, new()
    {
        private String itemName;

        /// <summary>
        /// Passed as-is to Service.GetItem on navigation; this class never assigns it.
        /// </summary>
        protected String[] includes;

        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public IEventAggregator EventService { get; set; }

        [Dependency]
        public IServiceBase<T> Service { get; set; }

        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }

        public virtual String ItemName
        {
            // Caches the display name of T on first read; setting null or empty makes the next
            // read compute it again.
            get
            {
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

        public IRegionNavigationService Navigation { get; set; }

        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            var id = navigationContext.Parameters["id"];
            // The match is by string: a Model Id of 5 matches the id "5". Returns false when no id
            // is given, when there is no Model, or when Model does not implement IId.
            if (!String.IsNullOrEmpty(id) && Model != null && Model is IId)
            {
                if ((Model as IId).Id.ToString()==id)
                {
                    return true;
                }
            }
            return false;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            //跳转进来时进行参数重取
            var id = navigationContext.Parameters["id"];
            // Without an id, the current Model is left unchanged.
            if (!String.IsNullOrEmpty(id))
            {
                Model = Service.GetItem(id, includes);
            }
        }

        private T model;

        public virtual T Model
        {
            get { return model; }
            set { model = value; RaisePropertyChanged(() => Model); RaisePropertyChanged(() => Name); }
        }

        public String Name { get { return ItemIdentifierHelper.GetIdentifier(Model); } }
    }
}
