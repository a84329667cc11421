/*
 * Edit view model for a gateway's notification control. It asks the base to include
 * NotificationControlDetail, and after navigation it supplies an empty detail when the loaded
 * model has none.
 */
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Grassland.Applications;
using Microsoft.Practices.Prism.Regions;

namespace FileOrganizer.Applications
{
    public class GatewayNotificationVM : GrasslandEditVM<NotificationControlDTO>
    {
        public GatewayNotificationVM()
        {
            includes = new[] { "NotificationControlDetail" };
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            if (navigationContext != null)
            {
                // Skipped when no model was loaded.
                if (Model != null && Model.NotificationControlDetail == null)
                {
                    Model.NotificationControlDetail = new NotificationControlDetail();
                }
            }
        }
    }
}
