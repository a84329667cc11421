/*
 * Fetches online resources through a WCF channel built from the endpoint configuration named
 * serviceEndPoint. A new factory is created for each call, so no channel is shared between calls.
 * On success the factory is closed before the result is returned. A FaultException aborts the
 * factory and is rethrown to the caller.
 */
using Grassland.Foundation;
using Grassland.Foundation.MailServices;
using Grassland.Foundation.OnlineResourceServices;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Grassland
{
	public class OnlineResourceService : IGrasslandOnlineResoucesService
	{
		public List<OnlineResource> RetrieveOnlineResources(string productName, string version, string context)
		{
			var channelFactory = new ChannelFactory<IGrasslandService>("serviceEndPoint");
			var proxy = channelFactory.CreateChannel();
			try
			{
				using (proxy as IDisposable)
				{
					var result = proxy.RetrieveOnlineResources(productName, version, context);

					channelFactory.Close();
					return result;
				}
			}
			catch (FaultException ex)
			{
				channelFactory.Abort();

				throw ex;
			}
		}

	}
}
