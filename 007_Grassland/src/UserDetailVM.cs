using Grassland.Domain;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Grassland.Applications;

namespace Grassland
{
    /// <summary>
    /// Edit view model for an existing user. While this view is active, it shows the user's
    /// contextual ribbon.
    /// </summary>
    public class UserDetailVM : GrasslandEditVM<User>
    {
        public UserDetailVM()
        {
            // The base class's includes list is set to "Roles".
            includes = new[]
            {
                "Roles", 
            };
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The base call runs first so that Model is loaded before it is checked.
            base.OnNavigatedTo(navigationContext);

            //Request Menu
            if (Model != null)
            {
                // The menu receives the user's id as a query parameter, and it is not requested
                // when no model was loaded.
                var para = new UriQuery { { "id", Model.Id.ToString() } };
                NavigationService.RequestContextualMenu(typeof(UserActionV), para);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            //Remove Menu
            NavigationService.RemoveContextualMenu(typeof(UserActionV));
        }
    }
}
