/*
 * Serves a web client browsing and editing files under gateway folders. Every action first passes
 * the gateway id and the calling user to GatewayAccessManager.Auth and stops on refusal. Listing
 * actions report the request to WebAccessMonitor, then build items from the explorer services.
 * Folder contents are fetched once per directory object and cached on it. File info and image
 * rotation join the gateway's DestinationPath with the request's Paths and item name, and touch
 * the disk only if isInsideFolder accepts the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using FileOrganizer.Applications;
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using FileOrganizer.Services;
using System.Net.Http.Headers;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Grassland.Foundation.DTO;
using FileOrganizer.WebModels;
using FileOrganizer.WebAPI;
using FileOrganizer.Utility;

namespace FileOrganizer.WebAPI
{
    [RoutePrefix("api/FileExplorer")]
    public class FileExplorerController : ApiController
    {
        [Dependency]
        public IServiceBase<FileOrganizerConfiguration> Gateways { get; set; }
        [Dependency]
        public GatewayExplorerDTOService GatewayExplorerDTOService { get; set; }
        public List<ExplorerItemVM> Items { get; set; }
        [Dependency]
        public IServiceBase<GatewayExploreDTO> exploreService { get; set; }
        [Dependency]
        public WebAccessMonitor WebAccessMonitor { get; set; }
        [Dependency]
        public GatewayAccessManager GatewayAccessManager { get; set; }

        /// <summary>
        /// Each file's LastUpdate is read from its Path before Path is blanked, so this order must
        /// stay, and the response carries no server path.
        /// </summary>
        [Route("Directory/{id}")]
        public Object PostDirectory(int id)
        {
            if (!GatewayAccessManager.Auth(id, User)) return Unauthorized();
            
            var itm = GatewayExplorerDTOService.GetItemById(id);
            WebAccessMonitor.NewRequest(Request);
            itm.Content.Files.ForEach(x =>
            {
                x.FileType = MIMEAssistant.GetFileTypeDetail(x.Name);
                x.LastUpdate = File.GetLastWriteTime(x.Path);
                x.Path = "";
            });
            return itm;

        }
        [Route("LoadFolder")]
        public Object PostLoadFolder(DirectoryRequestVM item)
        {
            if (!GatewayAccessManager.Auth(item.GatewayId, User)) return Unauthorized();
            
            WebAccessMonitor.NewRequest(Request);
            // A request for a non-folder item gets null.
            if (item.ExplorerItem.IsFolder)
            {
                // Paths still holds only the parents here because loadItems appends the
                // directory's own name itself; the name is added afterwards so the returned Paths
                // include the opened folder.
                var dirs = loadItems(item.ExplorerItem.Directory, item.GatewayId, item.Paths);
                if (!String.IsNullOrWhiteSpace(item.ExplorerItem.Name))
                    item.Paths.Add(item.ExplorerItem.Name);
                var res = new
                {
                    Id = item.GatewayId,
                    Paths = item.Paths,
                    Folders = dirs.Where(x => x.IsFolder).ToList(),
                    Files = dirs.Where(x => x.IsFile).ToList()
                };
                return res;
            }
            return null;
        }
        /// <summary>
        /// On first use the directory is queried with a relative path built from its parents and
        /// its own name, e.g. paths ["a","b"] and name "c" give "a\b\c" on Windows. The result is
        /// stored on the directory and Loaded is set, so later calls reuse it. Files are listed
        /// before folders.
        /// </summary>
        private List<ExplorerItemVM> loadItems(NorrilorDirectory directory, int id, List<string> paths)
        {
            if (!directory.Loaded)
            {
                // Copying keeps the caller's Paths list unchanged.
                var pathList = paths.ToList();
                pathList.Add(directory.Name);
                var dirInfo = exploreService.Query(new QueryModel()
                {
                    Payload = new Dictionary<string, string>()
                    {
                        {"GatewayId",id+""},
                        {"Path",String.Join(Path.DirectorySeparatorChar.ToString(),pathList.ToArray())}
                    }
                });
                directory.Loaded = true;
                // First() throws if the query returns an empty list.
                directory.Files = dirInfo.List.First().Content.Files;
                directory.Folders = dirInfo.List.First().Content.Folders;
            }
            var itemList = new List<ExplorerItemVM>();
            itemList.AddRange(directory.Files.Select(x => new ExplorerItemVM()
            {
                Name = x.Name,
                FileType = MIMEAssistant.GetFileTypeDetail(x.Name),
                LastUpdate = File.GetLastWriteTime(x.Path),
            }));
            itemList.AddRange(directory.Folders.Select(x => new ExplorerItemVM()
            {
                Name = x.Name,
                IsFolder = true,
                Directory = x
            }));
            return itemList;
        }

        [Route("FileInfo")]
        public ExplorerItemVM PostFileInfo(DirectoryRequestVM item)
        {
            if (!GatewayAccessManager.Auth(item.GatewayId, User)) return null;
            
            var gateway = Gateways.GetItemById(item.GatewayId);
            var gatewayFolder = gateway.DestinationPath;
            // For example, DestinationPath "D:\g", Paths ["x"] and Name "p.jpg" give
            // "D:\g\x\p.jpg". A rooted segment or ".." can move the result elsewhere, and the
            // check below rejects anything outside the gateway folder.
            var file = Path.Combine(gatewayFolder, String.Join(Path.DirectorySeparatorChar.ToString(), item.Paths.ToArray()), item.ExplorerItem.Name);
            if (!isInsideFolder(gatewayFolder, file)) return null;

            return retrieveFileInfo(file);
        }
        [Route("ImageRotate")]
        public Object PostFileInfo(ImageRotateRequestVM item)
        {
            if (!GatewayAccessManager.Auth(item.GatewayId, User)) return Unauthorized();
            
            var gateway = Gateways.GetItemById(item.GatewayId);
            var gatewayFolder = gateway.DestinationPath;
            var file = Path.Combine(gatewayFolder, String.Join(Path.DirectorySeparatorChar.ToString(), item.Paths.ToArray()), item.ExplorerItem.Name);
            if (!isInsideFolder(gatewayFolder, file)) return BadRequest();

            System.Drawing.Image image;
            ImageFormat imageFormat;
            // The image is copied into a new Bitmap and the source is disposed, which releases the
            // file so it can be overwritten later. RawFormat is kept so the file is saved back in
            // its original format.
            using (var bmpTemp = new Bitmap(file))
            {
                image = new Bitmap(bmpTemp);
                imageFormat = bmpTemp.RawFormat;
            }

            // Only 90 and -90 rotate the image; any other Degree saves it unchanged.
            if (item.Degree == 90)
            {
                image.RotateFlip(RotateFlipType.Rotate90FlipNone);
            }
            if (item.Degree == -90)
            {
                image.RotateFlip(RotateFlipType.Rotate270FlipNone);
            }
            var bmpTarget = new Bitmap(image);
            image.Dispose();
            // Any exception while saving is discarded, and the caller still gets Ok.
            try
            {
                using (var b = new Bitmap(bmpTarget))
                {
                    b.Save(file, imageFormat);
                }
            }
            catch (Exception)
            { }
            bmpTarget.Dispose();
            return Ok();
        }
        /// <summary>
        /// GetFullPath resolves ".." segments. An empty base means the current directory. The
        /// trailing separator stops "D:\g" from matching a sibling such as "D:\gx\f". The
        /// comparison ignores case.
        /// </summary>
        private static bool isInsideFolder(String baseFolder, String path)
        {
            var root = Path.GetFullPath(String.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        private ExplorerItemVM retrieveFileInfo(String file)
        {

            // Reading Length throws if the file does not exist.
            FileInfo info = new FileInfo(file);
            return new ExplorerItemVM()
            {
                FileSize = info.Length,
                Name = info.Name,
                FileType = MIMEAssistant.GetFileTypeDetail(info.Name),
                LastUpdate = info.LastWriteTime,
            };
        }
    }
}
