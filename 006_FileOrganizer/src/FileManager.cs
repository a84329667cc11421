/*
 * Receives uploaded files into a gateway's destination folder and serves downloads from it,
 * writing audit log entries along the way. An upload is first streamed into an "Uploads" folder
 * under the local data folder. If a file already exists at the target, it is versioned and deleted
 * before the upload is moved into the configured destination. A download either streams one file,
 * zips a folder into a "Downloads" work folder, or bundles the files of a push item. Every path
 * built from payload values goes through isInside before use, and audit entries carry the user id
 * and the caller's remote address from the helpers at the end.
 */
using Grassland.Foundation;
using Grassland.Host;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Windows;
using Microsoft.Practices.Unity;
using FileOrganizer.Domains;

using System.Web;
using System.ServiceModel;
using System.ServiceModel.Channels;
using FileOrganizer.Domains.DTO;


using Grassland.Services;
using Ionic.Zip;
using System.Net.Mail;
using Grassland;
using System.ComponentModel.DataAnnotations;

namespace FileOrganizer
{
    /// <summary>
    /// The dependency properties are filled by Unity property injection, so they stay null on an
    /// instance created with new instead of resolved from the container.
    /// </summary>
    public class FileManager : IFileManager
    {
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        [Dependency]
        public IServiceBase<ConfigurationDTO> ConfigurationDTOs { get; set; }
        [Dependency]
        public IServiceBase<AuditLog> AuditLogs { get; set; }

        [Dependency]
        public IServiceBase<NorrilorUser> Users { get; set; }

        [Dependency]
        public ServiceBase<FileOrganizerConfiguration> FOCs { get; set; }

        [Dependency]
        public PushManager PushManager { get; set; }

        /// <summary>
        /// Reads the PayLoad keys GatewayId, Path and UploadBy. A missing key throws
        /// KeyNotFoundException, and GatewayId must parse as an int for the audit entries.
        /// </summary>
        public void ManageIncomingFile(FileUploadMessage fileMessage)
        {
            retrieveRequestInformation();

            string workspace = LocalSettingsManager.CurrentDataFolder;

            if (!Directory.Exists(Path.Combine(workspace, "Uploads")))
            {
                Directory.CreateDirectory(Path.Combine(workspace, "Uploads"));
            }

            // Checked before the stream is opened, so a Filename such as ..\x cannot make
            // FileMode.Create write outside Uploads.
            if (!isInside(Path.Combine(workspace, "Uploads"), Path.Combine(workspace, "Uploads", fileMessage.Filename)))
            {
                throw new UnauthorizedAccessException("The file name points outside the upload folder.");
            }

            // FileMode.Create truncates any earlier upload left under the same name, and the using
            // block closes the file before the move below.
            using (var file = new FileStream(Path.Combine(workspace, "Uploads", fileMessage.Filename), FileMode.Create))
            {
                // Copies in 64 KB chunks until Read returns 0, so the whole upload is never held
                // in memory at once.
                byte[] bytes = new byte[65536];
                int bytesRead = fileMessage.FileByteStream.Read(bytes, 0, 65536);
                while (bytesRead > 0)
                {
                    file.Write(bytes, 0, bytesRead);
                    bytesRead = fileMessage.FileByteStream.Read(bytes, 0, 65536);
                }
            }


            // The gateway configuration decides the destination, and VersionControlDetail is among
            // the names passed so that the versioning check below can read it.
            FileOrganizerConfiguration foc = FOCs.GetItem(fileMessage.PayLoad["GatewayId"].ToString(), "VersionControlDetail", "NotificationControlDetail");
            // PayLoad Path is relative to DestinationPath. A rooted Path would replace the base in
            // Path.Combine, and isInside then rejects it.
            string path = Path.Combine(foc.DestinationPath, fileMessage.PayLoad["Path"].ToString());
            if (!isInside(foc.DestinationPath, path))
            {
                throw new UnauthorizedAccessException("The path points outside the destination folder.");
            }
            string dir = Path.GetDirectoryName(path);
            // This Upload entry is submitted before any replacement, so it is recorded even if a
            // later step throws.
            AuditLog log = new AuditLog
            {
                NorrilorUserId = retrieveUser(fileMessage.PayLoad["UploadBy"].ToString()),
                RequestInformation = retrieveRequestInformation(),
                Path = path,
                GatewayId = Convert.ToInt32(fileMessage.PayLoad["GatewayId"].ToString()),
                Type = AuditLogType.Upload
            };
            AuditLogs.Submit(log);

            if (File.Exists(path))
            {
                // Versioning has to run before File.Delete below because it copies the current
                // file. If it fails, the failure is logged as an Error entry and the upload still
                // replaces the file.
                if (foc.VersionControlDetail != null && foc.VersionControlDetail.Mode != VersioningMode.None)
                {
                    try
                    {
                        versioning(foc.VersionControlDetail, fileMessage.PayLoad, path, fileMessage.Filename);
                    }
                    catch (Exception ex)
                    {
                        log = new AuditLog
                        {
                            NorrilorUserId = retrieveUser(fileMessage.PayLoad["UploadBy"].ToString()),
                            RequestInformation = retrieveRequestInformation(),
                            Path = path,
                            GatewayId = Convert.ToInt32(fileMessage.PayLoad["GatewayId"].ToString()),
                            Description = ex.ToString(),
                            Type = AuditLogType.Error
                        };
                        AuditLogs.Submit(log);
                    }
                }

                // Modify records that an existing file was overwritten, in addition to the Upload
                // entry.
                log = new AuditLog
                {
                    NorrilorUserId = retrieveUser(fileMessage.PayLoad["UploadBy"].ToString()),
                    RequestInformation = retrieveRequestInformation(),
                    Path = path,
                    GatewayId = Convert.ToInt32(fileMessage.PayLoad["GatewayId"].ToString()),
                    Type = AuditLogType.Modify
                };

                AuditLogs.Submit(log);
                File.Delete(path);
            }
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string dest = Path.Combine(foc.DestinationPath, fileMessage.PayLoad["Path"].ToString());
            // File.Move fails if dest already exists, which is why an existing file is deleted
            // first.
            File.Move(Path.Combine(workspace, "Uploads", fileMessage.Filename), dest);

            try
            {
                FileSecurity fSecurity = File.GetAccessControl(dest);
                // Turning protection off lets the moved file take the inheritable permissions of
                // its new folder instead of keeping those it carried from Uploads.
                fSecurity.SetAccessRuleProtection(false, false);
                File.SetAccessControl(dest, fSecurity);
            }
            catch (PlatformNotSupportedException)
            {
                // No access control lists here (Mono): the file keeps the permissions it was given.
            }
        }

        /// <summary>
        /// Copies the file about to be replaced into VersionPath, mirroring PayLoad Path, under a
        /// name stamped with the local time; for example, report.pdf becomes
        /// report-&lt;yyyyMMddHHmmss&gt;.pdf. Everytime always copies, Manual copies only when the
        /// payload has a ManualVersion key, and Period copies only when the current file was
        /// created more than EveryMinutes ago. Any other mode copies nothing, and each copy adds a
        /// Version audit entry.
        /// </summary>
        private void versioning(VersionControlDetail detail, Dictionary<string, string> payload, string currentFile, string fileName)
        {
            // The stamp has one-second resolution: two versions of one file in the same second
            // share a name, and the overwrite flag on File.Copy keeps the later one.
            string filename = Path.GetFileNameWithoutExtension(fileName) + "-" + string.Format("{0:yyyyMMddHHmmss}", DateTime.Now) + Path.GetExtension(fileName);

            string version = Path.Combine(detail.VersionPath, payload["Path"].ToString());
            if (!isInside(detail.VersionPath, version))
            {
                throw new UnauthorizedAccessException("The path points outside the version folder.");
            }

            // The copy goes into the directory of the mirrored path, so versions sit beside where
            // the file itself would be inside VersionPath.
            string verionDirectory = Path.GetDirectoryName(version);

            if (detail.Mode == VersioningMode.Everytime)
            {
                if (!Directory.Exists(verionDirectory))
                {
                    Directory.CreateDirectory(verionDirectory);
                }
                File.Copy(currentFile, Path.Combine(verionDirectory, filename), true);
                AuditLog log = new AuditLog
                {
                    NorrilorUserId = retrieveUser(payload["UploadBy"].ToString()),
                    RequestInformation = retrieveRequestInformation(),
                    Path = Path.Combine(verionDirectory, filename),
                    GatewayId = Convert.ToInt32(payload["GatewayId"].ToString()),
                    Type = AuditLogType.Version
                };
                AuditLogs.Submit(log);
                return;
            }

            if (detail.Mode == VersioningMode.Manual && payload.ContainsKey("ManualVersion"))
            {
                if (!Directory.Exists(verionDirectory))
                {
                    Directory.CreateDirectory(verionDirectory);
                }
                File.Copy(currentFile, Path.Combine(verionDirectory, filename), true);
                AuditLog log = new AuditLog
                {
                    NorrilorUserId = retrieveUser(payload["UploadBy"].ToString()),
                    RequestInformation = retrieveRequestInformation(),
                    Path = Path.Combine(verionDirectory, filename),
                    GatewayId = Convert.ToInt32(payload["GatewayId"].ToString()),
                    Type = AuditLogType.Version
                };
                AuditLogs.Submit(log);
                return;
            }

            if (detail.Mode == VersioningMode.Period)
            {
                FileInfo info = new FileInfo(currentFile);

                // Example: with EveryMinutes 60, a file created 90 minutes ago is copied and one
                // created 30 minutes ago is not.
                if (DateTime.Now - info.CreationTime > TimeSpan.FromMinutes(detail.EveryMinutes))
                {
                    if (!Directory.Exists(verionDirectory))
                    {
                        Directory.CreateDirectory(verionDirectory);
                    }
                    File.Copy(currentFile, Path.Combine(verionDirectory, filename), true);
                    AuditLog log = new AuditLog
                    {
                        NorrilorUserId = retrieveUser(payload["UploadBy"].ToString()),
                        RequestInformation = retrieveRequestInformation(),
                        Path = Path.Combine(verionDirectory, filename),
                        GatewayId = Convert.ToInt32(payload["GatewayId"].ToString()),
                        Type = AuditLogType.Version
                    };
                    AuditLogs.Submit(log);
                }
            }
        }

        public Stream ManageOutgoingFile(FileDownload fileDownload)
        {
            // Only the presence of the Push key matters here, and push downloads write no audit
            // entry.
            if (fileDownload.PayLoad.ContainsKey("Push"))
            {
                return pushDownload(fileDownload);
            }
            else
            {
                return normalDownload(fileDownload);
            }
        }

        private Stream pushDownload(FileDownload fileDownload)
        {
            // The Push value must be a GUID string, or the Guid constructor throws.
            PushItem item = PushManager.Items.SingleOrDefault(x => x.Id == new Guid(fileDownload.PayLoad["Push"].ToString()));

            // A single file is streamed as it is. Any other count is zipped into a temporary file,
            // and string.Empty puts every entry at the archive root with no folder structure.
            if (item.FileList.Count == 1)
            {
                return new FileStream(item.FileList.First().Path, FileMode.Open);
            }

            string tempFile = Path.GetTempFileName();
            using (ZipFile zip = new ZipFile())
            {
                zip.AddFiles(from x in item.FileList select x.Path, string.Empty);
                zip.Save(tempFile);
            }
            return new FileStream(tempFile, FileMode.Open);
        }

        /// <summary>
        /// Submits a Download audit entry first. It then either zips a folder when the zip key is
        /// present or opens FileName directly.
        /// </summary>
        private Stream normalDownload(FileDownload fileDownload)
        {
            retrieveRequestInformation();

            AuditLog log = new AuditLog
            {
                NorrilorUserId = retrieveUser(fileDownload.PayLoad["DownloadBy"].ToString()),
                RequestInformation = retrieveRequestInformation(),
                Path = fileDownload.FileName,
                GatewayId = Convert.ToInt32(fileDownload.PayLoad["GatewayId"].ToString()),
                Type = AuditLogType.Download
            };
            AuditLogs.Submit(log);

            if (fileDownload.PayLoad.ContainsKey("zip"))
            {
                FileOrganizerConfiguration foc = FOCs.GetItem(fileDownload.PayLoad["GatewayId"].ToString());

                // In this branch FileName is relative to DestinationPath and names a folder, since
                // AddDirectory zips that folder's contents.
                string destination = Path.Combine(foc.DestinationPath, fileDownload.FileName);
                if (!isInside(foc.DestinationPath, destination))
                {
                    throw new UnauthorizedAccessException("The path points outside the destination folder.");
                }
                string workspace = LocalSettingsManager.CurrentDataFolder;

                // The GUID prefix keeps two downloads of the same folder from writing to the same
                // zip file; the name carries no extension.
                string tempFile = Guid.NewGuid().ToString() + "-" + Path.GetFileNameWithoutExtension(fileDownload.FileName);
                string zipPath = Path.Combine(workspace, "Downloads", tempFile);

                if (!Directory.Exists(Path.Combine(workspace, "Downloads")))
                {
                    Directory.CreateDirectory(Path.Combine(workspace, "Downloads"));
                }

                using (ZipFile zip = new ZipFile())
                {
                    zip.AddDirectory(destination, string.Empty);
                    zip.Save(zipPath);


                }

                return new FileStream(zipPath, FileMode.Open);
            }

            FileOrganizerConfiguration config = FOCs.GetItem(fileDownload.PayLoad["GatewayId"].ToString(), "VersionControlDetail");
            // In this branch FileName is a full path, or one relative to the process's working
            // directory. It is accepted only inside the destination folder or, when versioning is
            // configured, inside the version folder.
            bool allowed = isInside(config.DestinationPath, fileDownload.FileName)
                || (config.VersionControlDetail != null && isInside(config.VersionControlDetail.VersionPath, fileDownload.FileName));
            if (!allowed)
            {
                throw new UnauthorizedAccessException("The path points outside the gateway folders.");
            }

            return new FileStream(fileDownload.FileName, FileMode.Open);
        }

        /// <summary>
        /// Both paths are normalized with GetFullPath and given exactly one trailing separator, so
        /// a sibling folder that shares a prefix does not match. Base C:\Data gives root C:\Data\;
        /// path C:\Data2\x becomes C:\Data2\x\, which does not start with it, while C:\Data\a.txt
        /// becomes C:\Data\a.txt\, which does. The base itself counts as inside, an empty base
        /// means the current directory, and case is ignored.
        /// </summary>
        private static bool isInside(string baseFolder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Looks the user up through a query string, with single quotes in the name doubled so the
        /// name stays inside the quoted literal. It returns the Id only for exactly one match; no
        /// match or several matches give null, which the audit entry stores as it is.
        /// </summary>
        private int? retrieveUser(string username)
        {
            string safeUsername = username == null ? null : username.Replace("'", "''");
            var users = Users.GetCollection(string.Format("it.Username = '{0}'", safeUsername));
            if (users.Count() == 1)
            {
                return users.First().Id;
            }
            return null;
        }

        /// <summary>
        /// Returns the remote address of the current WCF call. Outside a call,
        /// OperationContext.Current is null, the property access throws, and the catch returns an
        /// empty string.
        /// </summary>
        private string retrieveRequestInformation()
        {
            try
            {
                OperationContext context = OperationContext.Current;
                var messageProperties = context.IncomingMessageProperties;
                RemoteEndpointMessageProperty endpointProperty =
                        messageProperties[RemoteEndpointMessageProperty.Name]
                        as RemoteEndpointMessageProperty;

                return endpointProperty.Address;
            }
            catch
            {
                return string.Empty;
            }

        }
    }
}
