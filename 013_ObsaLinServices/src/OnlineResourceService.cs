/*
 * Fetches the online resource list for a product, version and context by forwarding the request to
 * a remote WCF service and returning that service's result unchanged.
 */
using System;
using System.Collections.Generic;
using Grassland.Foundation;
using Grassland.Foundation.MailServices;
using System.ServiceModel;

namespace ObsaLin.Services
{
    public class OnlineResourceService : IGrasslandOnlineResoucesService
    {
        public List<Grassland.Foundation.OnlineResourceServices.OnlineResource> RetrieveOnlineResources(string productName, string version, string context)
        {
            // Endpoint address and binding come from the configuration entry named
            // "serviceEndPoint".
            var channelFactory = new ChannelFactory<IGrasslandService>("serviceEndPoint");
            var client = channelFactory.CreateChannel();
            List<Grassland.Foundation.OnlineResourceServices.OnlineResource> result;
            try
            {
                using (client as IDisposable)
                {
                    result = client.RetrieveOnlineResources(productName, version, context);
                    // The factory is closed only after the call returns successfully.
                    channelFactory.Close();
                }
                return result;
            }
            catch (FaultException exception)
            {
                // After a service fault, Abort tears the factory down immediately rather than
                // attempting a graceful Close.
                channelFactory.Abort();
                throw exception;
            }
        }
    }
}
