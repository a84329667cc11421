/*
 * Menu section view model that, after its base navigation handling, always requests the StartHereV
 * screen with no parameters, so arriving at this section opens the start page.
 */
using Grassland.Infrastructure;
using Grassland.Applications;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.Windows;

namespace ObsaLin.Applications
{
    public class StartHereBarVM : MenuItemVM
    {
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            NavigationService.RequestNavigate(typeof(StartHereV), null);
        }
    }
}
