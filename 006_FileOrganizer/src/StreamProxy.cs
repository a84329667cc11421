/*
 * Forwards file downloads and message-contract uploads to a stream service through WCF channels
 * built by the base class's channel factory. Each call opens its own channel, and failures go
 * through the exception manager's "GrasslandPolicy", which decides whether to rethrow.
 */
using Grassland.Client;
using Grassland.Foundation;
using Grassland.Host;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System;
using System.IO;
using System.ServiceModel;

namespace FileOrganizer
{
    public class StreamProxy : GrasslandClientBase<IGrasslandStreamService>, IGrasslandStreamService
    {
        public StreamProxy(IGrasslandSecurityGuard securityGuard,
           ILocalSettingsManager localSettingsManager, IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {
        }

        /// <summary>
        /// Unity sets this by property injection after construction; both catch blocks use it, so
        /// it must be set before any call.
        /// </summary>
        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }

        protected override string endPoint => "streamEndPoint";

        public Stream DownloadFile(FileDownload fileDownload)
        {
            var channel = ChannelFactory.CreateChannel();
            try
            {
                return channel.DownloadFile(fileDownload);
            }
            catch (Exception ex)
            {
                // As the other clients: through the "GrasslandPolicy", null when it swallows the error.
                if (ExceptionManager.HandleException(ex, "GrasslandPolicy"))
                    throw;
                return null;
            }
        }

        public void TransferFileWithMessageContract(FileUploadMessage fileStream)
        {
            var channel = ChannelFactory.CreateChannel();
            try
            {
                // Close runs only after a successful upload; on failure the catch aborts instead,
                // because a faulted WCF channel cannot be closed gracefully.
                channel.TransferFileWithMessageContract(fileStream);
                ((IClientChannel)channel).Close();
            }
            catch (Exception ex)
            {
                ((IClientChannel)channel).Abort();
                // A bare throw keeps the original stack trace; if the policy swallows the error,
                // the caller gets no sign that the upload failed.
                if (ExceptionManager.HandleException(ex, "GrasslandPolicy"))
                    throw;
            }
        }

    }
}
