/*
 * Serves a file from a gateway's configured destination folder as rendered HTML over HTTP GET. The
 * caller must pass the gateway's authorization check, and the request is then handed to the access
 * monitor. The relative path is joined to that gateway's folder and must resolve inside it before
 * the file is rendered.
 */
using System;
using System.Net;
using System.IO;
using System.Web.Http;
using Grassland.Declarative;
using Microsoft.Practices.Unity;
using Grassland.Foundation;

using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using FileOrganizer.WebModels;

namespace FileOrganizer.WebAPI
{
    [RoutePrefix("api/Document")]
    public class DocumentController : ApiController
    {

        [Dependency]
        public IServiceBase<FileOrganizerConfiguration> FOCs { get; set; }

        [Dependency]
        public WebAccessMonitor WebAccessMonitor { get; set; }

        [Dependency]
        public GatewayAccessManager GatewayAccessManager { get; set; }

        public object Get([FromUri]DownloadRequestDTO model)
        {
            if (!GatewayAccessManager.Auth(model.GatewayId, User)) return Unauthorized();

            WebAccessMonitor.NewRequest(this.Request);

            FileOrganizerConfiguration FOC = FOCs.GetItemById(model.GatewayId, null);
            // FileInfo resolves ".." segments into FullName, and Path.Combine returns model.Path
            // unchanged when it is absolute, so containment is checked next.
            FileInfo FI = new FileInfo(Path.Combine(FOC.DestinationPath, model.Path));

            // Paths resolving outside the folder get the same 404 as missing files.
            if (!IsInsideFolder(FOC.DestinationPath, FI.FullName)) throw new HttpResponseException(HttpStatusCode.NotFound);

            if (!File.Exists(FI.FullName)) throw new HttpResponseException(HttpStatusCode.NotFound);

            return WordHTMLConverter.HtmlRenderer.RenderHtml(FI);
        }

        private static bool IsInsideFolder(string baseFolder, string fullPath)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            // The trailing separator stops a root like "C:\Docs" from matching "C:\Docs2\a.docx".
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) root += Path.DirectorySeparatorChar;
            // Ordinal case-insensitive prefix match on the normalized full path.
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
