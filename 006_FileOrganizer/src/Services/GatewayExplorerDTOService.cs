/*
 * Exposes a gateway's destination folder, taken from a FileOrganizerConfiguration, as a browsable
 * tree and lets callers create and delete entries under it. Reads look up the configuration
 * through FileOrganizerConfigurations and log an Explore audit entry. Query browses a sub-path and
 * Submit creates a folder. Delete can first copy the target into the version folder, then removes
 * it and logs a Version, Delete or Error entry. Every caller-supplied path is combined with
 * DestinationPath and checked with isWithin before the disk is touched. Each audit entry carries
 * the user id from retrieveUser and the caller's address from the current WCF OperationContext.
 */
namespace FileOrganizer.Services
{
    using FileOrganizer.Domains;
    using FileOrganizer.Domains.DTO;
    using Grassland.Foundation;
    using Grassland.Foundation.DTO;
    using Grassland.Infrastructure;
    using Grassland.Services;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    /// <summary>
    /// This class is used to provide the necessary file system operations for gateway explorer DTO.
    /// </summary>
    public partial class GatewayExplorerDTOService : IServiceBase<GatewayExploreDTO>
    {
        /// <summary>
        /// Gets or sets the file organizer configurations.
        /// </summary>
        /// <value>
        /// The file organizer configurations.
        /// </value>
        [Dependency]
        public ServiceBase<FileOrganizerConfiguration> FileOrganizerConfigurations { get; set; }

        /// <summary>
        /// Gets or sets the authentication manager.
        /// </summary>
        /// <value>
        /// The authentication manager.
        /// </value>
        [Dependency]
        public IGrasslandAuthenticationManager AuthenticationManager { get; set; }

        /// <summary>
        /// Gets or sets the audit logs.
        /// </summary>
        /// <value>
        /// The audit logs.
        /// </value>
        [Dependency]
        public IServiceBase<AuditLog> AuditLogs { get; set; }

        /// <summary>
        /// Gets or sets the users.
        /// </summary>
        /// <value>
        /// The users.
        /// </value>
        [Dependency]
        public IServiceBase<NorrilorUser> Users { get; set; }

        /// <summary>
        /// Gets the item with the given identifier. Additional data based on the passed in
        /// include paths will be added to the item before returning.
        /// </summary>
        /// <param name="id">The id of the entity to get.</param>
        /// <param name="includes">The navigation properties to include in the item query.</param>
        /// <returns>
        /// A new instance of type T representing the record defined by the passed in id.
        /// </returns>
        public GatewayExploreDTO GetItem(string id, string[] includes = null)
        {
            var operationContext = OperationContext.Current;
            // The Explore entry is submitted before the configuration is loaded, so a request for
            // an unknown gateway is still logged. If id does not parse as an int, Convert throws
            // FormatException before anything is logged.
            AuditLog exploreAudit = new AuditLog() 
            {
                NorrilorUserId = retrieveUser(AuthenticationManager.CurrentUser),
                RequestInformation = retrieveRequestInformation(),
                GatewayId = Convert.ToInt32(id),
                Type = AuditLogType.Explore
            };
            AuditLogs.Submit(exploreAudit);
            // The result is not null-checked; a null configuration makes the property reads below
            // throw NullReferenceException.
            var config = FileOrganizerConfigurations.GetItem(id);
            // recursive is true here, but that lists only the destination folder's direct files
            // and folders. Subfolders come back with a name only, to be opened through Query.
            var dto = new GatewayExploreDTO()
            {
                Id = config.Id,
                Name = config.Name,
                Content = mapping(config.DestinationPath, true)
            };
            return dto;
        }

        /// <summary>
        /// Gets the item by identifier.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="includes">The includes.</param>
        public GatewayExploreDTO GetItemById(int? id, string[] includes = null)
        {
            var operationContext = OperationContext.Current;
            // Convert.ToInt32 turns a null id into 0. In that case id.Value below throws
            // InvalidOperationException after the audit entry has already been submitted.
            AuditLog exploreAudit = new AuditLog()
            {
                NorrilorUserId = retrieveUser(AuthenticationManager.CurrentUser),
                RequestInformation = retrieveRequestInformation(),
                GatewayId = Convert.ToInt32(id),
                Type = AuditLogType.Explore
            };
            AuditLogs.Submit(exploreAudit);
            var getId = id.Value;
            var config = FileOrganizerConfigurations.GetItemById(getId);
            var dto = new GatewayExploreDTO()
            {
                Id = config.Id,
                Name = config.Name, 
                Content = mapping(config.DestinationPath, true)
            };

            return dto;
        }

        /// <summary>
        /// Queries the service for models specified by the passed in query model.
        /// </summary>
        /// <param name="query">The query model to query by.</param>
        /// <returns>
        /// A lazy loaded result set containing the models defined by the passed in query model.
        /// </returns>
        public IResultSet<GatewayExploreDTO> Query(QueryModel query)
        {
            // Payload must carry GatewayId, convertible to int, and Path, which is relative to the
            // gateway's destination folder.
            int gatewayId = Convert.ToInt32(query.Payload["GatewayId"]);
            var config = FileOrganizerConfigurations.GetItemById(gatewayId);
            // Path.Combine returns the second part unchanged when it is rooted, and a relative
            // Path can contain "..". That is why the result is checked against the destination
            // folder before it is used.
            var browsePath = Path.Combine(config.DestinationPath, query.Payload["Path"].ToString());
            // An empty Path maps the destination folder itself, which isWithin accepts.
            if (!isWithin(config.DestinationPath, browsePath))
            {
                throw new ArgumentException("The path is outside the destination folder.", "query");
            }

            // Name is left unset. Only the browsed folder's content, one level deep, is returned,
            // as a single-item result set.
            var dto = new GatewayExploreDTO() 
            {
                Id = gatewayId,
                Content = mapping(browsePath, true)
            };
            return new ResultSet<GatewayExploreDTO>() 
            {
                List = new List<GatewayExploreDTO>() { dto }
            };
        }

        /// <summary>
        /// Submits the changes to the service. This amounts to saving the entity to the database.
        /// </summary>
        /// <param name="model">The model to save.</param>
        /// <returns>
        /// The saved entity.
        /// </returns>
        public GatewayExploreDTO Submit(GatewayExploreDTO model)
        {
            // model.Name is a folder path relative to the destination folder and may be nested. It
            // is checked with isWithin before anything is created.
            var config = FileOrganizerConfigurations.GetItemById(model.Id);
            if (!isWithin(config.DestinationPath, Path.Combine(config.DestinationPath, model.Name)))
            {
                throw new ArgumentException("The path is outside the destination folder.", "model");
            }

            // CreateDirectory also creates missing parents, so a Name of a/b creates both levels.
            // An existing folder is left as it is.
            if (!Directory.Exists(Path.Combine(config.DestinationPath, model.Name)))
            {
                Directory.CreateDirectory(Path.Combine(config.DestinationPath, model.Name));
            }

            // The returned Content holds only the last segment of Name, for example b for a/b, and
            // lists no files or folders.
            return new GatewayExploreDTO()
            {
                Id = model.Id,
                Name = model.Name,
                Content = new NorrilorDirectory() 
                {
                    Name = Path.GetFileName(model.Name)
                }
            };
        }

        /// <summary>
        /// Deletes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Delete(GatewayExploreDTO item)
        {
            // The includes request the version and notification details. VersionControlDetail is
            // read below to decide whether to keep a copy before deleting.
            var config = FileOrganizerConfigurations.GetItemById(item.Id, new[] { "VersionControlDetail", "NotificationControlDetail" });
            var path = Path.Combine(config.DestinationPath, item.Name);
            // relativePath is the same combined full path. It is the one used for versioning and
            // for the actual delete.
            var relativePath = Path.Combine(config.DestinationPath, item.Name);
            bool isDirectory = false;
            // Deletion is refused when the target lies outside the destination folder. It is also
            // refused when the destination folder lies within the target, which covers an empty
            // Name (the destination itself) and any parent such as "..".
            if (!isWithin(config.DestinationPath, path) || isWithin(path, config.DestinationPath))
            {
                return;
            }

            // When nothing exists at the path, the method returns quietly and writes no audit
            // entry.
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                return;
            }

            // GetAttributes works for both files and folders. Its Directory flag decides between
            // File.Delete and a recursive Directory.Delete.
            var attribute = File.GetAttributes(path);
            if (attribute.HasFlag(FileAttributes.Directory))
            {
                isDirectory = true;
            }

            // These rechecks return quietly if the entry vanished or changed type after the first
            // existence test.
            if (isDirectory && !Directory.Exists(path))
            {
                return;
            }

            if (!isDirectory && !File.Exists(path))
            {
                return;
            }

            // Versioning runs only when a VersionControlDetail exists and its Mode is not None. If
            // the copy fails, an Error entry with the exception text is logged and the delete is
            // abandoned, so the original stays in place.
            if (config.VersionControlDetail != null && config.VersionControlDetail.Mode != VersioningMode.None)
            {
                try
                {
                    versioning(config.Id, config.VersionControlDetail, relativePath, item.Name, isDirectory);
                }
                catch (Exception ex)
                {
                    AuditLog log = new AuditLog()
                    {
                        NorrilorUserId = retrieveUser(AuthenticationManager.CurrentUser),
                        RequestInformation = retrieveRequestInformation(),
                        Path = item.Name,
                        GatewayId = item.Id,
                        Description = ex.ToString(),
                        Type = AuditLogType.Error
                    };
                    AuditLogs.Submit(log);
                    return;
                }
            }

            if (!isDirectory)
            {
                File.Delete(relativePath);
            }
            else
            {
                // Passing true removes the folder together with all its contents.
                Directory.Delete(relativePath, true);
            }

            // The Delete entry is logged only after the removal has succeeded. An exception from
            // File.Delete or Directory.Delete propagates and no entry is written.
            AuditLog deleteLog = new AuditLog()
            {
                NorrilorUserId = retrieveUser(AuthenticationManager.CurrentUser),
                RequestInformation = retrieveRequestInformation(),
                Path = item.Name,
                GatewayId = item.Id,
                Type = AuditLogType.Delete
            };
            AuditLogs.Submit(deleteLog);
        }

        /// <summary>
        /// Versionings the specified gateway identifier.
        /// </summary>
        /// <param name="gatewayId">The gateway identifier.</param>
        /// <param name="detail">The detail.</param>
        /// <param name="fullPath">The full path.</param>
        /// <param name="deletePath">The delete path.</param>
        /// <param name="isDirectory">if set to <c>true</c> [is directory].</param>
        private void versioning(int gatewayId, VersionControlDetail detail, string fullPath, string deletePath, bool isDirectory)
        {
            // deletePath is the caller's relative Name, so the copy mirrors its location under
            // VersionPath. For example, Name a/report.pdf with VersionPath V gives the folder V/a.
            var version = Path.Combine(detail.VersionPath, deletePath);
            // The parent folder of the mirrored path is created, with any missing levels, before
            // copying.
            var directory = Path.GetDirectoryName(version);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string deleteFilename = string.Empty;
            if (!isDirectory)
            {
                // A local timestamp down to the second goes before the extension, so report.pdf
                // becomes report-yyyyMMddHHmmss.pdf with the current time filled in.
                deleteFilename = Path.GetFileNameWithoutExtension(deletePath) + "-" 
                    + string.Format("{0:yyyyMMddHHmmss}", DateTime.Now)
                    + Path.GetExtension(deletePath);
                // Overwrite is true, so a second delete of the same name within the same second
                // replaces the earlier copy.
                File.Copy(fullPath, Path.Combine(directory, deleteFilename), true);                
            }
            else
            {
                // A folder has no extension to keep, so the timestamp is appended to its whole
                // name.
                deleteFilename = Path.GetFileName(deletePath) + "-"
                   + string.Format("{0:yyyyMMddHHmmss}", DateTime.Now);
                // DirectoryCopy never overwrites. If a file of the same name already exists at the
                // destination it throws IOException, which Delete turns into an Error entry.
                DirectoryCopy(fullPath, Path.Combine(directory, deleteFilename), true);
            }

            // The Version entry records the full path of the copy that was made.
            AuditLog log = new AuditLog()
            {
                NorrilorUserId = retrieveUser(AuthenticationManager.CurrentUser),
                RequestInformation = retrieveRequestInformation(),
                Path = Path.Combine(directory, deleteFilename),
                GatewayId = gatewayId,
                Type = AuditLogType.Version
            };
            AuditLogs.Submit(log);
        }

        /// <summary>
        /// Creates the mapping for the given path. The mapping consists of the will contain
        /// the file structure of the path.
        /// </summary>
        /// <param name="path">The path to get the mapping for.</param>
        private NorrilorDirectory mapping(string path, bool recursive = false)
        {
            NorrilorDirectory directory = new NorrilorDirectory();
            // Name is the last path segment; it is empty for a path that ends in a separator.
            directory.Name = Path.GetFileName(path);

            if (recursive)
            {
                // Each file carries the full path returned by Directory.GetFiles.
                directory.Files = Directory.GetFiles(path).Select(x => new NorrilorFile()
                {
                    Name = Path.GetFileName(x),
                    Path = x,
                }).ToList();

                // Subfolders are mapped with the default recursive false, so they carry only a
                // name. This keeps the tree exactly one level deep.
                directory.Folders = Directory.GetDirectories(path).Select(x => mapping(x)).ToList();
                // Loaded marks a folder whose contents were listed; its subfolders never get it.
                directory.Loaded = true;
            }

            return directory;
        }

        /// <summary>
        /// Determines whether the given path lies within the given base folder.
        /// </summary>
        /// <param name="basePath">The base folder.</param>
        /// <param name="path">The path to check.</param>
        /// <returns><c>true</c> if the path is the base folder or below it.</returns>
        private static bool isWithin(string basePath, string path)
        {
            // Both paths are made absolute, resolving "." and "..", and given exactly one trailing
            // separator before the prefix test. That way C:\dest2 is not counted as inside
            // C:\dest, while C:\dest itself is. A null or empty path maps to the current
            // directory.
            var root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // The test ignores case, so C:\Dest and c:\dest count as the same folder.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Retrieves the user.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <returns>The user identifier.</returns>
        private int? retrieveUser(string username)
        {
            // The username is placed inside a quoted query string for Users.GetCollection, with
            // single quotes doubled. A null name becomes an empty string.
            var users = Users.GetCollection(string.Format("it.Username = '{0}'", (username ?? string.Empty).Replace("'", "''")));
            // A user id is returned only when exactly one user matches; no match or several
            // matches give null.
            if (users.Count() == 1)
            {
                return users.First().Id;
            }

            return null;
        }

        /// <summary>
        /// Retrieves the request information.
        /// </summary>
        /// <returns>The request information.</returns>
        private string retrieveRequestInformation()
        {
            // Reads the caller's address from the WCF RemoteEndpointMessageProperty. Any failure,
            // such as no current OperationContext or a missing property, yields an empty string
            // instead of an exception.
            try
            {
                var context = OperationContext.Current;
                var prop = context.IncomingMessageProperties;
                var endpoint = prop[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                return endpoint.Address;
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// Directories the copy.
        /// </summary>
        /// <param name="sourceDirName">Name of the source dir.</param>
        /// <param name="destDirName">Name of the dest dir.</param>
        /// <param name="copySubDirs">if set to <c>true</c> [copy sub dirs].</param>
        /// <exception cref="System.IO.DirectoryNotFoundException">Source directory does not exist or could not be found: " + sourceDirName</exception>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Copies the folder's files and, when copySubDirs is true, recurses into each
            // subfolder, creating destination folders as needed. A missing source throws
            // DirectoryNotFoundException.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: " + sourceDirName);
            }

            DirectoryInfo[] dirs = dir.GetDirectories();
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // Overwrite is false, so an existing file at the destination makes CopyTo throw
                // IOException.
                file.CopyTo(temppath, false);
            }
            
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }
    }
}
