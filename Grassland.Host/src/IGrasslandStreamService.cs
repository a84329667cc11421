using Grassland.Foundation;
using System.IO;
using System.ServiceModel;

namespace Grassland.Host
{
    /// <summary>
    /// Streamed file transfer: a download returns the file's stream, an upload sends it as the
    /// message body.
    /// </summary>
    [ServiceContract]
    public interface IGrasslandStreamService
    {
        [OperationContract]
        Stream DownloadFile(FileDownload fileDownload);

        [OperationContract]
        void TransferFileWithMessageContract(FileUploadMessage fileStream);
    }

    /// <summary>
    /// Where the stream service takes incoming files from and finds outgoing ones; the
    /// application registers its own.
    /// </summary>
    public interface IFileManager
    {
        void ManageIncomingFile(FileUploadMessage fileMessage);

        Stream ManageOutgoingFile(FileDownload fileDownload);
    }
}
