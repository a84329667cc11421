using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism.Events;
using System.ServiceModel;

namespace Grassland.MRP.Client
{
    public class IndirectMaterialIssueNoteProxy : MRPProxy<IndirectMaterialIssueNote>, IIndirectMaterialIssueNoteService, IExtraIndirectMaterialIssueNoteService
    {
        public IndirectMaterialIssueNoteProxy(IGrasslandSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService) : base(securityGuard, localSettingsManager, eventService) { }

        public IndirectMaterialIssueNote IndirectMaterialIssueNoteProcessed(int indirectMaterialIssueNoteId)
        {
            // A new channel is opened for each call and disposed when the using block exits.
            using (var proxy = ExtendedProxy.ChannelFactory.CreateChannel())
            {
                try
                {
                    // The server returns the updated note, so callers get its processed state
                    // without reloading it.
                    return proxy.IndirectMaterialIssueNoteProcessed(indirectMaterialIssueNoteId);
                }
                catch
                {
                    // Any exception ends here, and Abort tears the channel down at once. Callers
                    // must treat a null result as a failed call.
                    proxy.Abort();
                    return null;
                }
            }
        }
    }
}
