/*
 * Asks the server to process one indirect material issue note, chosen by id, and returns the note
 * it sends back. The call goes over a channel from the injected extended proxy, not over the
 * standard entity channel that the base class serves.
 */
using System;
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
            // Each call makes its own channel, and the using block disposes it. ExtendedProxy must
            // already be injected, or this line fails.
            using (var proxy = ExtendedProxy.ChannelFactory.CreateChannel())
            {
                try
                {
                    return proxy.IndirectMaterialIssueNoteProcessed(indirectMaterialIssueNoteId);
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
