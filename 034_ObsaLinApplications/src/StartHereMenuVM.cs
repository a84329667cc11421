/*
 * Menu item view model that runs the base navigation handling and then always forwards navigation
 * to the StartHereV page whenever this menu entry is navigated to.
 */
#region Using Directives

using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Enterprise.Applications;

#endregion

namespace ObsaLin.Applications
{
    public class StartHereMenuVM : MenuItemVM
    {
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            NavigationService.RequestNavigate(typeof(StartHereV));
        }
    }
}
