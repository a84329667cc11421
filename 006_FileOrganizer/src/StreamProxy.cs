using Grassland.Client;
using Grassland.Foundation;
using Grassland.Host;
using Microsoft.Practices.Prism.Events;
using System.IO;

namespace FileOrganizer
{
    public class StreamProxy : GrasslandClientBase<IGrasslandStreamService>, IGrasslandStreamService
    {
        public StreamProxy(IGrasslandSecurityGuard securityGuard,
           ILocalSettingsManager localSettingsManager, IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {
        }

        protected override string endPoint => "streamEndPoint";

        public Stream DownloadFile(FileDownload fileDownload)
        {
            var channel = ChannelFactory.CreateChannel();
            try
            {
                return channel.DownloadFile(fileDownload);
            }
            catch
            {
                return null;
            }
        }

        public void TransferFileWithMessageContract(FileUploadMessage fileStream)
        {
            var channel = ChannelFactory.CreateChannel();
            try
            {
                channel.TransferFileWithMessageContract(fileStream);
            }
            catch
            {

            }
        }

    }
}
