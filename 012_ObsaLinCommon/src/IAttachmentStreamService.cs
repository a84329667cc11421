/*
 * WCF contract that saves an incoming file stream and returns a stored one, each addressed by
 * directory and name.
 */
using System.IO;
using System.ServiceModel;

namespace ObsaLin.Common
{
    [ServiceContract]
    public interface IAttachmentStreamService
    {
        [OperationContract]
        void SaveAttachment(string directoryPath,string name, Stream fileStream);

        [OperationContract]
        Stream DownloadAttachment(string directoryPath, string name);

    }
}
