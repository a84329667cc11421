/*
 * View model for the pane arrangement buttons. The MaxUp, MaxDown, Combine and Focus commands are
 * created lazily and cached, and each one forwards to GrasslandNavigationService. Their
 * can-execute methods always return true. Enabling therefore depends on CanArrangeView, which asks
 * the navigation service directly. CanArrangeView is re-announced whenever a PaneViewUpdate or
 * UserChangeEvent is published. NavigationService is injected through a property after
 * construction, so the constructor subscribes to events without touching it.
 */
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.Windows.Input;

namespace Grassland
{
    public class PaneViewVM : NotificationObject
    {
        private DelegateCommand maxUpCommand;

        private DelegateCommand maxDownCommand;

        private DelegateCommand combineCommand;

        public PaneViewVM(IEventAggregator eventService)
        {
            // The payloads are ignored; each event only prompts bindings to re-read
            // CanArrangeView.
            eventService.GetEvent<PaneViewUpdate>().Subscribe(x => RaisePropertyChanged(() => CanArrangeView));
            eventService.GetEvent<UserChangeEvent>().Subscribe(x => RaisePropertyChanged(() => CanArrangeView));
        }

        [Dependency]
        public IRegionManager RegionManager { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }
        #region MaxUp
        public ICommand MaxUpCommand
        {
            get
            {
                // The command is built on first access and the same instance is returned
                // afterwards.
                return maxUpCommand ?? (maxUpCommand = new DelegateCommand(MaxUp, CanMaxUp));
            }
        }

        private void MaxUp()
        {
            NavigationService.ArrangeView(PaneView.MaxUp);
        }

        private bool CanMaxUp()
        {
            return true;
        }

        #endregion
        #region MaxDown

        public ICommand MaxDownCommand
        {
            get
            {
                return maxDownCommand ?? (maxDownCommand = new DelegateCommand(MaxDown, CanMaxDown));
            }
        }

        private void MaxDown()
        {
            NavigationService.ArrangeView(PaneView.MaxDown);
        }

        private bool CanMaxDown()
        {
            return true;
        }

        #endregion
        #region Combine
        public ICommand CombineCommand
        {
            get
            {
                return combineCommand ?? (combineCommand = new DelegateCommand(Combine, CanCombine));
            }
        }

        private void Combine()
        {
            NavigationService.ArrangeView(PaneView.Combine);
        }

        private bool CanCombine()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// The value is not cached; every read asks the navigation service again.
        /// </summary>
        public bool CanArrangeView
        {
            get
            {
                return NavigationService.CanArrangeView();
            }
        }

        private DelegateCommand focusCommand;

        public ICommand FocusCommand
        {
            get
            {
                return focusCommand ?? (focusCommand = new DelegateCommand(Focus, CanFocus));
            }
        }

        private void Focus()
        {
            // The navigation service decides what toggling focus means, and MenuV collapses the
            // outlook bar on the related ToggleFocusViewEvent.
            NavigationService.ToggleFocusView();
        }

        public bool CanFocus()
        {
            return true;
        }
    }
}
