using System;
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
