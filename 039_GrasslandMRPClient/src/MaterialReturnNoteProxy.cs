using System;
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
