/*
 * Sends seed retrieval and saving to a remote service, creating a fresh channel from the inherited
 * ChannelFactory for each call and disposing it afterwards. Failures go through the
 * "GrasslandPolicy" exception policy, and the channel is then aborted.
 */
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.ServiceModel;
using Grassland.Foundation;
using Grassland.Host;
using Grassland.Seeds;


namespace Grassland.Client
{
    public class GeneralSeedProxy<T> : GrasslandClientBase<T>, IGeneralSeedService where T : IGrasslandCenter, IClientChannel
    {
        public GeneralSeedProxy(IGrasslandSecurityGuard securityGuard, ILocalSettingsManager localSettingsManager, IEventAggregator eventService) :
            base(securityGuard, localSettingsManager, eventService)
        {
        }


        /// <summary>
        /// Unity sets this after construction, so it must be set before Retrieve or Save handles an
        /// exception.
        /// </summary>
        [Dependency]
        public ExceptionManager ExceptionManager { set; get; }


        protected override string endPoint
        {
            get { return "grasslandEndpoint"; }
        }


        public GenericSeed Retrieve(string typeFullName)
        {
            var proxy = ChannelFactory.CreateChannel();

            using (proxy)
            {
                try
                {
                    return proxy.Retrieve(typeFullName);
                }
                catch (Exception ex)
                {
                    // Whatever the policy decides, Retrieve swallows the error and returns null,
                    // so callers must treat null as failure.
                    ExceptionManager.HandleException(ex, "GrasslandPolicy");
                    proxy.Abort();

                    return null;
                }
            }
        }


        public void Save(GenericSeed seeds)
        {
            var proxy = ChannelFactory.CreateChannel();
            using (proxy)
            {
                try
                {
                    proxy.Save(seeds);
                }
                catch (Exception ex)
                {
                    bool rethrow = ExceptionManager.HandleException(ex, "GrasslandPolicy");
                    // Aborting before the using block's Dispose stops a faulted channel from being
                    // closed gracefully, which would throw again.
                    proxy.Abort();
                    // When the policy returns false, the error is suppressed and Save returns as
                    // if it succeeded.
                    if (rethrow)
                        throw;
                }
            }
        }
    }
}
