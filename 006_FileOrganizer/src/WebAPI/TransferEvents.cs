using Microsoft.Practices.Prism.Events;

namespace FileOrganizer.WebAPI
{
    /// <summary>
    /// A file of a gateway was downloaded, played or shared over the web.
    /// </summary>
    public class FileTransferEvent : CompositePresentationEvent<TransferType>
    {
    }

    /// <summary>
    /// A file was uploaded over the web and filed into a gateway.
    /// </summary>
    public class FileUploadEvent : CompositePresentationEvent<FileUploadEventPayload>
    {
    }

    public class FileUploadEventPayload
    {
        public int GatewayId { get; set; }
        public string Path { get; set; }
        public string Filename { get; set; }
    }
}
