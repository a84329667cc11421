/*
 * Passes file transfers straight to the property-injected IFileManager: a download returns the
 * stream the manager produces, and an upload hands the manager the incoming message. Nothing is
 * checked here.
 */
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System.IO;

namespace Grassland.Host
{
    /// <summary>
    /// Serves IGrasslandStreamService through the registered IFileManager.
    /// </summary>
    public class GrasslandStreamService : IGrasslandStreamService
    {
        [Dependency]
        public IFileManager FileManager { get; set; }

        public Stream DownloadFile(FileDownload fileDownload)
        {
            return this.FileManager.ManageOutgoingFile(fileDownload);
        }

        public void TransferFileWithMessageContract(FileUploadMessage fileStream)
        {
            this.FileManager.ManageIncomingFile(fileStream);
        }
    }
}
