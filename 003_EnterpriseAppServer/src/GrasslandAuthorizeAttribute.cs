/*
 * Authorization filter, registered globally in StartUp, that lets every request through when the
 * local settings report standalone mode and otherwise uses Web API's normal AuthorizeAttribute
 * check.
 */
using System.Web.Http;
using Grassland.Declarative;

namespace Enterprise.AppServer
{
    public class GrasslandAuthorizeAttribute : AuthorizeAttribute
    {
        protected override bool IsAuthorized(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
            var localSettingManager = ServiceLocator.Current.GetInstance<Grassland.Foundation.ILocalSettingsManager>();
            //run standlone, no permission required.
            if (localSettingManager.IsStandalone)
            {
                return true;
            }
            return base.IsAuthorized(actionContext);
        }
    }
}
