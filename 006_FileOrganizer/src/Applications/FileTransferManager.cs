/*
 * Moves file contents between local files and remote stream services. The caller first sets the
 * path, server and gateway properties, then calls one of the transfer methods. RemoteDownload and
 * Download read a remote stream into a local file. RemoteUpload sends a local file, with metadata,
 * through a server's stream proxy. LocalUpload copies one local file to another. Progress is
 * reported as a percentage through events, and the download and copy loops let a handler stop the
 * transfer by setting the ref flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.IO;
using Grassland.Foundation;
using Grassland.Host;
using Microsoft.Practices.Unity;

using FileOrganizer.Common;
using FileOrganizer.Domains.DTO;
using FileOrganizer.Domains;

namespace FileOrganizer.Applications
{
    #region FileTransferManager
    public class FileTransferManager
    {
        [Dependency]
        public IGrasslandAuthenticationManager AuthenticationManager { get; set; }
        [Dependency]
        public IGrasslandStreamService StreamService { get; set; }
        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }
        [Dependency]
        public IServiceBase<FileInfoDTO> FileInfoDTOs { get; set; }
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// A handler receives a percentage from 0 to 100 and can set Cancel to true to stop the
        /// download or copy loop at that step.
        /// </summary>
        public delegate void ProgressChangeDelegate(double percentage, ref bool Cancel);

        public event Action Completed;
        public event Action CopyCompleted;
        public event Action DownloadStart;
        public event ProgressChangeDelegate DownloadProgressChanged;
        public event Action DownloadCompleted;
        public event Action UploadStart;
        public event ProgressChangeDelegate UploadProgressChanged;
        public event Action UploadCompleted;

        /// <summary>
        /// The caller's payload entries are added after DownloadBy, MachineName and GatewayId.
        /// Because Dictionary.Add is used, a caller key that repeats one of these throws
        /// ArgumentException.
        /// </summary>
        public void RemoteDownload(Dictionary<string, string> payload = null)
        {
            if (DownloadStart != null) DownloadStart();
            FileDownload fileDownload = new FileDownload() { FileName = SourceFilePath  };
            fileDownload.PayLoad = new Dictionary<string, string>() { { "DownloadBy", ConfigurationManager.Set<NorrilorConfiguration>().Get<string>(x => x.UserPreference.Username) }, { "MachineName",Environment.MachineName }, { "GatewayId", GatewayId.ToString() } };
            if (payload != null) payload.ToList().ForEach(x => fileDownload.PayLoad.Add(x.Key, x.Value));
            // When a server is named, the injected services are replaced by that server's proxies,
            // and they stay replaced for later calls. An unknown name throws KeyNotFoundException.
            if (!string.IsNullOrEmpty(ServerName))
            {
                var proxies = Container.Resolve<IRuntimeStorage>().GetConfiguration<Dictionary<string, RemoteServerProxy>>("Proxies");
                this.FileInfoDTOs = proxies[ServerName].RetrieveClient<FileInfoDTO>();
                this.StreamService = proxies[ServerName].RetrieveStreamProxy();
            }
            // The server's reported length is used only to compute percentages. A length of zero
            // skips progress reporting and the cancel check entirely.
            var serverfileInfo = FileInfoDTOs.GetItem(SourceFilePath);
            long serverfileLength = serverfileInfo.FileLength;
            System.IO.Stream stream = StreamService.DownloadFile(fileDownload);
            using (stream)
            using (FileStream fileStream = new FileStream(DestinationFilePath, FileMode.Create))
            {
                bool cancel = false;
                var bufferSize = 65536;
                byte[] buffer = new byte[bufferSize];
                int bytesRead = stream.Read(buffer, 0, bufferSize);
                int totalByteRead = 0;
                while (bytesRead > 0)
                {   
                    fileStream.Write(buffer, 0, bytesRead);
                    bytesRead = stream.Read(buffer, 0, bufferSize);
                    totalByteRead = totalByteRead + bytesRead;
                    if (serverfileLength != 0)
                    {
                        var percentage = totalByteRead * 100.0 / serverfileLength;
                        // The flag is reset before each report, so a handler's choice applies only
                        // to that step.
                        cancel = false;
                        if (DownloadProgressChanged != null) DownloadProgressChanged(percentage, ref cancel);
                        // Breaking out still raises DownloadCompleted, and the partly written file
                        // is kept, since FileMode.Create truncated it at the start.
                        if (cancel == true) break;
                    }
                }
                if (DownloadCompleted != null) DownloadCompleted();
            }
        }

        /// <summary>
        /// The References entries are copied first, then the fixed keys are added with Add. A
        /// reference that already holds one of those keys makes Add throw.
        /// </summary>
        public void RemoteUpload()
        {
            if (UploadStart != null) UploadStart(); 
            FileUploadMessage fileMessage = new FileUploadMessage() { PayLoad = new Dictionary<string, string>(), Filename = Path.GetFileName(DestinationFilePath) };
            if (References != null)
            {
                fileMessage.PayLoad = References.ToDictionary(x=>x.Key,y=>y.Value);
            }
            // DateTime.MinValue means no user time was set. Otherwise it is sent as SDate,
            // formatted as day, month, four-digit year, hour, minute and second with no
            // separators.
            if (UserTime != DateTime.MinValue) fileMessage.PayLoad.Add("SDate", UserTime.ToString("ddMMyyyyHHmmss"));
            if (ManualVersion) fileMessage.PayLoad.Add("ManualVersion","true");
            // Path carries the full destination path, while Filename carries only its last
            // segment.
            fileMessage.PayLoad.Add("Path", DestinationFilePath);
            fileMessage.PayLoad.Add("UploadBy", ConfigurationManager.Set<NorrilorConfiguration>().Get<string>(x => x.UserPreference.Username));
            fileMessage.PayLoad.Add("GatewayId" , GatewayId.ToString());
            fileMessage.PayLoad.Add("MachineName", Environment.MachineName);
            // Runs synchronously, so UploadCompleted fires only after the whole transfer returns.
            // An exception skips it.
            this.copyRemote(fileMessage);
            if (UploadCompleted != null) UploadCompleted();            
        }

        /// <summary>
        /// FileMode.CreateNew throws IOException if the destination already exists, so an existing
        /// file is never overwritten. Progress for this copy comes through DownloadProgressChanged.
        /// </summary>
        public void LocalUpload()
        {
            using (FileStream fileStream = new FileStream(DestinationFilePath, FileMode.CreateNew, FileAccess.Write))
            {
                this.copy(fileStream);
            }
        }

        /// <summary>
        /// Always resolves the proxy for ServerName, so this needs a server name that exists in the
        /// stored proxy table. It replaces StreamService for later calls.
        /// </summary>
        private void copyRemote(FileUploadMessage fileMessage)
        {
            try
            {
                using (FileStream fileStream = new FileStream(SourceFilePath, FileMode.Open, FileAccess.Read))
                {     
                    using(ProgressStream stream=new ProgressStream(fileStream))
                    {
                         // The source file is wrapped in ProgressStream, and that wrapper's
                         // ProgressChanged events become UploadProgressChanged reports.
                         stream.ProgressChanged += new EventHandler<ProgressStream.ProgressChangedEventArgs>(stream_ProgressChanged);
                         fileMessage.FileByteStream = stream;                         
                         var container = Container.Resolve<IRuntimeStorage>();
                         var proxies = container.GetConfiguration<Dictionary<string, RemoteServerProxy>>("Proxies");
                         this.StreamService = proxies[ServerName].RetrieveStreamProxy();
                         this.StreamService.TransferFileWithMessageContract(fileMessage);
                    }
                }
            }
            catch 
            {
                throw;
                
            }
        }

        /// <summary>
        /// Percentage is BytesRead over Length times 100. For example, 25 of 200 bytes gives 12.5.
        /// </summary>
        void stream_ProgressChanged(object sender, ProgressStream.ProgressChangedEventArgs e)
        {
            bool cancel = false;
            if (UploadProgressChanged != null) UploadProgressChanged(((double)e.BytesRead / (double)e.Length * 100.0), ref cancel);                        
        }

        /// <summary>
        /// Copies in 1 MB chunks and reports after each write. A 3 MB source gives about 33.3, 66.7
        /// and 100. An empty source never enters the loop, so there is no division by zero.
        /// </summary>
        private void copy(Stream destinationStream)
        {
            try
            {
                byte[] buffer = new byte[1048576]; //1mb
                bool cancel = false;
                using (FileStream fileStream = new FileStream(SourceFilePath, FileMode.Open, FileAccess.Read))
                {
                    long totalByte = fileStream.Length;
                    long byteRead = 0;
                    int l = 0;
                    while ((l = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        byteRead += l;
                        double percentage = byteRead * 100.0 / totalByte;
                        destinationStream.Write(buffer, 0, l);
                        cancel = false;
                        if (DownloadProgressChanged != null) DownloadProgressChanged(percentage, ref cancel);
                        if (cancel == true) break;
                    }
                }
            }
            catch
            {
                // On failure the destination stream is closed, and the exception is then rethrown
                // to the caller.
                destinationStream.Close();
                destinationStream.Dispose();
                throw;
            }
            // CopyCompleted is raised even after a cancel; a failure is thrown on instead.
            if (CopyCompleted != null) CopyCompleted();
        }

        /// <summary>
        /// Fetches a pushed item straight from the machine it came from. The shared StreamProxy is
        /// re-pointed to net.tcp at the item's OriginAddress on port 8002, keeping the local path
        /// and identity of the configured endpoint.
        /// </summary>
        public void Download(PushItem Item, string destination)  
        {
            try
            {
                FileDownload fileDownload = new FileDownload() { FileName = SourceFilePath };       
                // Only the push id is sent as payload, so the origin can identify the item being
                // asked for.
                fileDownload.PayLoad = new Dictionary<string, string>() { {"Push",Item.Id.ToString()}};    
                var proxy = Container.Resolve<StreamProxy>();
                var uri = proxy.ChannelFactory.Endpoint.Address.Uri;      
                var endpointAddress = new EndpointAddress(new Uri("net.tcp://" + Item.OriginAddress + ":8002" + uri.LocalPath), proxy.ChannelFactory.Endpoint.Address.Identity);
                proxy.ChannelFactory.Endpoint.Address = endpointAddress;
                // The item's own Size stands in for a server query. Zero skips the per-chunk
                // progress and the cancel check.
                long fileLength = Item.Size;                    
                System.IO.Stream stream = proxy.DownloadFile(fileDownload);

                using (stream)
                using (FileStream fileStream = new FileStream(destination, FileMode.Create))
                {
                    bool cancel = false;
                    var bufferSize = 65536;
                    byte[] buffer = new byte[bufferSize];
                    int bytesRead = stream.Read(buffer, 0, bufferSize);
                    int totalByteRead = 0;
                    while (bytesRead > 0)
                    {
                        fileStream.Write(buffer, 0, bytesRead);
                        bytesRead = stream.Read(buffer, 0, bufferSize);
                        totalByteRead = totalByteRead + bytesRead;
                        if (fileLength != 0)
                        {
                            double percentage = totalByteRead * 100.0 / fileLength;                            
                            cancel = false;
                            if (DownloadProgressChanged != null) DownloadProgressChanged(percentage, ref cancel);
                            if (cancel == true) break;
                        }
                    }
                    // A final 100 is always reported after the loop, including after a cancel.
                    if (DownloadProgressChanged != null) DownloadProgressChanged(100, ref cancel);     
                    if (DownloadCompleted != null) DownloadCompleted();
                }
            }
            catch 
            {
                throw;
                
            }
        }

        /// <summary>
        /// SourceFilePath is the local file for uploads and copies, and the remote name for
        /// downloads. DestinationFilePath is the local target for downloads and copies, and the
        /// remote path sent with uploads.
        /// </summary>
        public string SourceFilePath { get; set; }
        public string DestinationFilePath { get; set; }

        public int FileLength { get; set; }
        /// <summary>
        /// Sent as the GatewayId payload entry on both remote upload and remote download.
        /// </summary>
        public int GatewayId { get; set; }
        /// <summary>
        /// Names the entry in the stored Proxies table used for remote transfers. RemoteDownload
        /// leaves the injected services in place when it is empty.
        /// </summary>
        public string ServerName { get; set; }
        public Dictionary<string, string> References { get; set; }

        public DateTime UserTime { get; set; }

        public bool ManualVersion { get; set; }
    }
    #endregion
}
