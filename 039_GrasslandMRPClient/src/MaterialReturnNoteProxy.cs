using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism.Events;
using System.ServiceModel;

namespace Grassland.MRP.Client
{
    public class MaterialReturnNoteProxy : MRPProxy<MaterialReturnNote>, IMaterialReturnNoteService, IExtraMaterialReturnNoteService
    {
        public MaterialReturnNoteProxy(IGrasslandSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService) : base(securityGuard, localSettingsManager, eventService) { }

        public MaterialReturnNote MaterialReturnNoteProcessed(int materialReturnNoteId)
        {
            // A new channel is created for each call and disposed when the using block ends.
            using (var proxy = ExtendedProxy.ChannelFactory.CreateChannel())
            {
                try
                {
                    return proxy.MaterialReturnNoteProcessed(materialReturnNoteId);
                }
                catch
                {
                    // Failures are not rethrown. The channel is aborted and null is returned, so
                    // callers must check for null.
                    proxy.Abort();
                    return null;
                }
            }
        }
    }
}
