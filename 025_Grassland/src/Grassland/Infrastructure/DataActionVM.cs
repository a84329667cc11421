/*
 * View model for a layout split into a data row and an action region. It turns user commands into
 * calls on the navigation service, which it resolves from the Unity container on each use. Close
 * commands take a view or its view model; an item that reports unsaved changes through
 * IConfirmCloseRequest gets a prompt, and any other item is passed to the service for removal.
 * Bulk closes take a snapshot of the region's views and send each one through the same
 * single-close path. The pane commands ask the service to rearrange the layout, while State is set
 * from outside to reflect the current split and drives the drag hint text.
 */
namespace Grassland.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.ServiceLocation;
    using System.Windows.Input;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Practices.Prism.Commands;
    using Grassland.Infrastructure.Navigation;
    using Microsoft.Practices.Unity;
    using Microsoft.Practices.Prism.Events;
    using Grassland.Infrastructure.Event;

    public class DataActionVM : NotificationObject, INavigationAware
    {
        /// <summary>
        /// Filled by Unity property injection, so the object must be resolved through the
        /// container; if it is constructed with new, Container and EventService stay null.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]        
        public IEventAggregator EventService { get; set; }

        #region Commands

        /// <summary>
        /// Each command is created on first read and cached, so bindings that read the property
        /// repeatedly share one instance.
        /// </summary>
        private DelegateCommand<object> closeActionCommand;
        public ICommand CloseActionCommand
        {
            get
            {
                return closeActionCommand ?? (closeActionCommand = new DelegateCommand<object>(CloseAction, CanCloseAction));
            }
        }

        DelegateCommand<object> closeDataCommand;
        public ICommand CloseDataCommand
        {
            get
            {
                return closeDataCommand ?? (closeDataCommand = new DelegateCommand<object>(CloseData, CanCloseData));
            }
        }

        DelegateCommand<object> externalCommand;
        public ICommand ExternalCommand
        {
            get
            {
                return externalCommand ?? (externalCommand = new DelegateCommand<object>(external, canExternal));
            }
        }

        /// <summary>
        /// item may be a view or its view model. A modified item that implements
        /// IConfirmCloseRequest is asked to confirm and is not removed by this call.
        /// </summary>
        private void CloseAction(object item)
        {
            var nav = Container.Resolve<GrasslandNavigationService>();

            if (item is IConfirmCloseRequest && (item as IConfirmCloseRequest).IsModified)
            {
                (item as IConfirmCloseRequest).ConfirmCloseRequest();
            }
            else
            {
                nav.RemoveActionView(item);
            }           
        }

        bool CanCloseAction(object item)
        {
            return true;
        }

        DelegateCommand closeAllCommand;
        public ICommand CloseAllCommand
        {
            get
            {
                return closeAllCommand ?? (closeAllCommand = new DelegateCommand(CloseAll, CanCloseAll));
            }
        }

        private void CloseAll()
        {
            var nav = Container.Resolve<GrasslandNavigationService>();
            // ToList copies the region's views first, so the loop walks a fixed snapshot even if
            // closing changes the region's Views collection.
            var close = nav.DataActionManager.Regions["ActionRegion"].Views.ToList();
            
            close.ForEach(item=>
            {
                // Passing the DataContext lets a view model that tracks unsaved changes raise its
                // prompt; a view without a DataContext is passed as itself.
                if (item is FrameworkElement && (item as FrameworkElement).DataContext != null)
                {
                    CloseAction((item as FrameworkElement).DataContext);
                }
                else
                {
                    CloseAction(item);
                }
            });           
        }

        private bool CanCloseAll()
        {
            return true;
        }

        DelegateCommand<object> closeAllButThisCommand;
        public ICommand CloseAllButThisCommand
        {
            get
            {
                return closeAllButThisCommand ?? (closeAllButThisCommand = new DelegateCommand<object>(CloseAllButThis, CanCloseAllButThis));
            }
        }

        private void CloseAllButThis(object item)
        {
            var nav = Container.Resolve<GrasslandNavigationService>();
            var all = nav.DataActionManager.Regions["ActionRegion"].Views.ToList();

            // item may be the view or its view model, so a view is kept when it is item itself or
            // when its DataContext is item. For example, with views A, B and C and item set to B's
            // view model, A and C are sent through CloseAction.
            var viewsToKeep = all.Where(x =>
                x == item || (x is FrameworkElement && (x as FrameworkElement).DataContext == item)
                ).ToList();

            all.Where(x => !viewsToKeep.Contains(x)).ToList().ForEach(x =>
            {
                if (x is FrameworkElement && (x as FrameworkElement).DataContext != null)
                {
                    CloseAction((x as FrameworkElement).DataContext);
                }
                else
                {
                    CloseAction(x);
                }
            });
        }

        private bool CanCloseAllButThis(object item)
        {
            return true;
        }

        /// <summary>
        /// Removes item through RemoveDataView, then calls OnNavigatedFrom with a null context on
        /// the item and on its DataContext where either implements INavigationAware, so
        /// implementers must accept a null argument.
        /// </summary>
        private void CloseData(object item)
        {
            var nav = Container.Resolve<GrasslandNavigationService>();
            nav.RemoveDataView(item);
            
            if (item is INavigationAware) (item as INavigationAware).OnNavigatedFrom(null);

            if (item is FrameworkElement && (item as FrameworkElement).DataContext != null)
            {
                var dataContext = (item as FrameworkElement).DataContext;
                if (dataContext is INavigationAware) (dataContext as INavigationAware).OnNavigatedFrom(null);
            }
        }

        private bool CanCloseData(object item)
        {
            return true;
        }

        /// <summary>
        /// Hands item to OpenExternal, then calls OnNavigatedFrom with a null context if item is
        /// navigation-aware.
        /// </summary>
        private void external(object item)
        {
            var nav = Container.Resolve<GrasslandNavigationService>();
            nav.OpenExternal(item);

            if (item is INavigationAware) (item as INavigationAware).OnNavigatedFrom(null);
        }

        /// <summary>
        /// Disables the command for a null parameter, so a control bound without an item stays
        /// inactive.
        /// </summary>
        private bool canExternal(object item)
        {
            return item != null;
        }

        /// <summary>
        /// Always true, so Prism reuses this existing instance for any navigation request aimed at
        /// it instead of creating another.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// Every arrival publishes PaneViewUpdate with a null payload, so subscribers must not rely
        /// on the argument.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            EventService.GetEvent<PaneViewUpdate>().Publish(null);
        }

        #endregion Commands

        #region Resizable Panel

        /// <summary>
        /// Hint text for the splitter. MaxDown (action row collapsed) suggests moving up, MaxUp
        /// (data row collapsed) suggests moving down, and Normal shows nothing.
        /// </summary>
        public string DragActionText { get { switch (State)
        {
            case PaneState.MaxDown:
                return "Move up for Work";

            case PaneState.MaxUp:
                return "Move down for List";
               
            default:
                return string.Empty;

        } } }

        public enum PaneState
        {
            MaxUp,
            MaxDown,
            Normal
        }

        PaneState state;
        public PaneState State
        {
            get
            {
               return state;
            }

            set
            {
                // Also raises DragActionText, because that value is computed from State and has no
                // setter of its own to announce changes.
                state = value;
                RaisePropertyChanged(() => State);
                RaisePropertyChanged(() => DragActionText);
            }
        }

        /// <summary>
        /// DataActionView reads this flag; while it is true, the View and release navigation
        /// parameters are ignored, but data is still honoured.
        /// </summary>
        public bool Lock { get; set; }

        DelegateCommand maxUpCommand;
        public ICommand MaxUpCommand
        {
            get
            {
                return maxUpCommand ?? (maxUpCommand = new DelegateCommand(maxUp, canMaxUp));
            }
        }
        private void maxUp()
        {
            var nav = Container.Resolve<GrasslandNavigationService>();
            nav.ArrangeView(PaneView.MaxUp);
        }

        private bool canMaxUp()
        {
            return true;
        }

        DelegateCommand maxDownCommand;
        public ICommand MaxDownCommand
        {
            get
            {
                return maxDownCommand ?? (maxDownCommand = new DelegateCommand(maxDown, canMaxDown));
            }
        }

        private void maxDown()
        {
            var nav = Container.Resolve<GrasslandNavigationService>();
            nav.ArrangeView(PaneView.MaxDown);
        }

        private bool canMaxDown()
        {
            return true;
        }

        #endregion Resizable Panel
    }
}
