using System;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism.Events;
using System.ServiceModel;

namespace Grassland.MRP.Client
{
    public class WorkSheetProxy : MRPProxy<WorkSheet>, IWorkSheetService, IExtraWorkSheetService
    {
        public WorkSheetProxy(IGrasslandSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService) : base(securityGuard, localSettingsManager, eventService) { }

        public WorkSheet WorkSheetApproved(int workSheetId)
        {
            // A new channel is created for each approval call and disposed when the using block
            // ends.
            using (var proxy = ExtendedProxy.ChannelFactory.CreateChannel())
            {
                try
                {
                    // The server returns the approved work sheet, so callers can use its state
                    // directly.
                    return proxy.WorkSheetApproved(workSheetId);
                }
                catch (Exception ex)
                {
                    // The channel is aborted and the failure (a refusal of the server's service
                    // among them) goes through the "GrasslandPolicy"; null when the policy swallows it.
                    proxy.Abort();
                    if (ExceptionManager.HandleException(ex, "GrasslandPolicy"))
                        throw;
                    return null;
                }
            }
        }
    }
}
