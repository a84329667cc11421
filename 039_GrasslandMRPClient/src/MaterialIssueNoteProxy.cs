using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism.Events;
using System.ServiceModel;

namespace Grassland.MRP.Client
{
    public class MaterialIssueNoteProxy : MRPProxy<MaterialIssueNote>, IMaterialIssueNoteService, IExtraMaterialIssueNoteService
    {
        public MaterialIssueNoteProxy(IGrasslandSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService) : base(securityGuard, localSettingsManager, eventService) { }

        public MaterialIssueNote MaterialIssueNoteProcessed(int materialIssueNoteId)
        {
            // A new channel is created for each call from the shared factory on the injected
            // extended proxy.
            using (var proxy = ExtendedProxy.ChannelFactory.CreateChannel())
            {
                try
                {
                    return proxy.MaterialIssueNoteProcessed(materialIssueNoteId);
                }
                catch
                {
                    // Any exception aborts the channel and becomes a null result, so null from
                    // this method means the call failed.
                    proxy.Abort();
                    return null;
                }
            }
        }
    }
}
