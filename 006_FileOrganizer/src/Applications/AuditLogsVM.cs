/*
 * Lists audit log entries for one gateway, read-only, with user, request, gateway, path, type and
 * creation date columns. Navigation supplies the gateway id. For remote gateways it also swaps the
 * service for a StandardClient with credentials before the first refresh. processQuery adds the
 * related user and gateway to Includes and the gateway id to the payload on every query. So the
 * order in OnNavigatedTo matters: the id is set first and the refresh comes after.
 */
using FileOrganizer.Common;
using FileOrganizer.Domains;
using Grassland.Applications;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Linq.Expressions;

namespace FileOrganizer.Applications
{
    public class AuditLogsVM : ListVM<AuditLog>
    {
        [Dependency]
        public IUnityContainer Container { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }
        private int gatewayId;

        public AuditLogsVM()
            : base(null, null, null)
        {
            this.SetColumn<string>(x => x.NorrilorUser.Name, "User Name", true, width: 120)
                .SetColumn(x => x.RequestInformation, "Request Info", true, width: 120)
                .SetColumn(x => x.Gateway.Name, "Gateway Name")
                .SetColumn(x => x.Path)
                .SetColumn(x => x.Type, width: 100)
                .SetColumn(x => x.Audit.CreatedDate);

            this.EnableManage = false;
        }

        protected override Grassland.Foundation.DTO.QueryModel processQuery(Grassland.Foundation.DTO.QueryModel model)
        {
            var queryModel = base.processQuery(model);

            queryModel.Includes = new[] { "NorrilorUser", "Gateway" };

            // A new dictionary replaces any payload the base produced; for example, gatewayId 7
            // sends {"gatewayId": "7"}.
            queryModel.Payload = new System.Collections.Generic.Dictionary<string, string>();
            queryModel.Payload.Add("gatewayId", this.gatewayId.ToString());

            return queryModel;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            if (navigationContext != null)
            {
                // Only a client, not the server, switches to the remote service, with the user
                // name and password taken from NorrilorConfiguration's user preference.
                if (navigationContext.Parameters["remote"] != null && !this.LocalSettingsManager.IsServer)
                {
                    var remoteService = this.Container.Resolve<StandardClient<AuditLog>>();
                    remoteService.ChannelFactory.Credentials.UserName.UserName = ConfigurationManager.Set<NorrilorConfiguration>().Get(x => x.UserPreference.Username);
                    remoteService.ChannelFactory.Credentials.UserName.Password = ConfigurationManager.Set<NorrilorConfiguration>().Get(x => x.UserPreference.Password);

                    this.Service = remoteService;
                }

                // A non-numeric id makes Convert.ToInt32 throw FormatException. The id must be set
                // before refresh, which builds the query from it.
                gatewayId = Convert.ToInt32(navigationContext.Parameters["id"].ToString());
                refresh(false);
            }
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false makes Prism create a new view for each navigation instead of reusing
            // this one.
            return false;
        }
    }
}
