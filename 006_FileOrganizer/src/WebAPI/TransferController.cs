/*
 * Serves gateway files over HTTP with byte-range support, accepts multipart uploads into a
 * gateway's folder, and maps share GUIDs to stored file paths. The download actions look up a
 * gateway configuration by id, combine its DestinationPath with the requested relative path and
 * check that the result stays inside that folder. They then build a ContentInfo from the Range
 * header, which drives both SetResponseHeaders and createPartialContent. The body is written by a
 * PushStreamContent callback that opens its own file stream once the host starts sending. Most
 * actions report to WebAccessMonitor first and publish a FileTransferEvent or FileUploadEvent once
 * the response is ready.
 */
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Grassland.Foundation;
using FileOrganizer.Utility;
using FileOrganizer.WebModels;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;

namespace FileOrganizer.WebAPI
{
    [RoutePrefix("api/Transfer")]
    public class TransferController: ApiController
    {
        /// <summary>
        /// Properties marked [Dependency] are filled by Unity property injection, so they are only
        /// set when the controller is resolved through the container.
        /// </summary>
        [Dependency]
        public ILocalSettingsManager LocalSettingsManager { get; set; }

        [Dependency]
        public IEventAggregator EventService { get; set; }
        
        [Dependency]
        public IServiceBase<ConfigurationDTO> ConfigurationDTOs { get; set; }

        [Dependency]
        public IServiceBase<FileOrganizerConfiguration> FOCs { get; set; }

        [Dependency]
        public IServiceBase<SharedItem> SharedItems { get; set; }

        [Dependency]
        public WebAccessMonitor WebAccessMonitor { get; set; }

        /// <summary>
        /// Answers HEAD with the status and headers a GET for the same range would carry, but with
        /// an empty body. A null model yields a default 200 response with no extra headers. The
        /// zero-length ByteArrayContent exists so content headers such as Content-Length and
        /// Content-Range have something to attach to.
        /// </summary>
        public HttpResponseMessage Head(DownloadRequestDTO model)
        {
            if (model == null) return new HttpResponseMessage();

            var FOC = FOCs.GetItemById(model.GatewayId);
            var filePath = Path.Combine(FOC.DestinationPath, model.Path);
            // Path.Combine returns model.Path unchanged when it is rooted, so the containment
            // check is what keeps the request under DestinationPath. An escaping path and a
            // missing file both produce 404.
            if (!IsInsideFolder(FOC.DestinationPath, filePath) || !File.Exists(filePath))
            {
                throw new HttpResponseException(HttpStatusCode.NotFound);
            }
            var entityLength = new FileInfo(filePath).Length;

            var contentInfo = GetContentInfoFromRequest(Request, entityLength);

            var response = new HttpResponseMessage();
            response.Content = new ByteArrayContent(new byte[0]);
            SetResponseHeaders(response, contentInfo, entityLength, filePath, model.PlayOnly);
            return response;
        }

        public HttpResponseMessage Get([FromUri]DownloadRequestDTO model)
        {
            WebAccessMonitor.NewRequest(Request);
            var FOC = FOCs.GetItemById(model.GatewayId);
            var fileName = Path.Combine(FOC.DestinationPath, model.Path);
            if (!IsInsideFolder(FOC.DestinationPath, fileName) || !File.Exists(fileName))
            {
                throw new HttpResponseException(HttpStatusCode.NotFound);
            }
            
            // A non-zero Width switches to the thumbnail branch, which ignores any Range header
            // and publishes no transfer event.
            if (model.Width != 0)
            {
                return prepareThumbnailImage(fileName, model.Width);
            }

            var entityLength = new FileInfo(fileName).Length;
            var contentInfo = GetContentInfoFromRequest(Request, entityLength);
            
            using (var inputStream =  new PartialReadFileStream(File.OpenRead(fileName), contentInfo.From, contentInfo.To))
            {
                var response = new HttpResponseMessage();
                response.Content = new StreamContent(inputStream);
                // This callback runs when the host writes the body. It reopens the file and copies
                // only the bytes from From through To, and disposing outputStream is what
                // completes the response.
                response.Content = new PushStreamContent((outputStream, httpContent, transpContext) =>
                {
                    using (outputStream)
                    using (var stream = new FileInfo(fileName).OpenRead())
                    {
                        createPartialContent(stream, outputStream, contentInfo.From, contentInfo.To);
                    }
                }, MIMEAssistant.GetFileTypeDetail(fileName).MIMEType);
                SetResponseHeaders(response, contentInfo, entityLength, fileName, model.PlayOnly);
                // The Download flag only chooses which transfer kind is published; the response
                // itself is the same either way.
                if (model.Download)
                {
                    EventService.GetEvent<FileTransferEvent>().Publish(TransferType.Download);
                }
                else
                {
                    EventService.GetEvent<FileTransferEvent>().Publish(TransferType.Play);
                }
                return response;
            }

        }

        /// <summary>
        /// Normalizes both paths and requires the full target to start with the base folder plus a
        /// trailing separator, compared case-insensitively. For example, with base D:\Files, the
        /// path D:\Files\..\Other\a.txt resolves to D:\Other\a.txt and fails. D:\FilesX\a.txt also
        /// fails, because the appended separator stops a bare prefix match. An empty base means the
        /// current directory, and any exception from GetFullPath, such as one caused by invalid
        /// characters, counts as outside.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            try
            {
                var root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var full = Path.GetFullPath(path);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a width-limited image response entirely in memory. Sources narrower than the
        /// requested width are re-encoded in their own format, and larger ones are scaled with
        /// high-quality settings and encoded as JPEG. The MemoryStream is rewound before being
        /// handed to StreamContent so that the body starts at byte 0.
        /// </summary>
        private HttpResponseMessage prepareThumbnailImage(string path,int width)
        {
            var memoryStream = new MemoryStream();
            using (var bitmap = System.Drawing.Image.FromFile(path))
            {
            // Height keeps the aspect ratio; for example, a 4000x3000 source at width 400 gives
            // (3000/4000)*400 = 300.
            var height = (int)((double)bitmap.Height/(double)bitmap.Width * width);

            // Never upscales. When the source is already narrower than the requested width, the
            // original pixels are saved back out unchanged in size.
            if (bitmap.Width < width) {
                bitmap.Save(memoryStream, bitmap.RawFormat);
                var _response = new HttpResponseMessage();
                memoryStream.Position = 0;
                _response.Content = new StreamContent(memoryStream);
                return _response;
            }
            using (Bitmap thumb = new Bitmap(width, height))
            using (Graphics graphic = Graphics.FromImage(thumb))
            {
                graphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphic.SmoothingMode = SmoothingMode.HighQuality;
                graphic.CompositingQuality = CompositingQuality.HighQuality;
                graphic.PixelOffsetMode = PixelOffsetMode.HighQuality;

                Rectangle rectangle = new Rectangle(0, 0, width, height);
                graphic.DrawImage(bitmap, rectangle);
                thumb.Save(memoryStream, ImageFormat.Jpeg);
                var response = new HttpResponseMessage();
                memoryStream.Position = 0;
                response.Content = new StreamContent(memoryStream);
                return response;
            }
            }
        }

        /// <summary>
        /// Starts from the whole entity (From 0, To length-1, not partial) and narrows it from a
        /// single Range header entry. With entityLength 1000: bytes=100-199 gives From 100, To 199,
        /// Length 100. bytes=500- gives From 500, To 999, Length 500. A range with only an end of
        /// 200 gives From 0, To 200, Length 201.
        /// </summary>
        private ContentInfo GetContentInfoFromRequest(HttpRequestMessage request,long entityLength)
        {
            var contentInfo = new ContentInfo { From = 0, To = entityLength - 1, IsPartial = false, Length = entityLength };
            var rangeHeader = request.Headers.Range;
            //first try to set the boundary specified in the request
            if (rangeHeader != null && rangeHeader.Ranges.Count != 0)
            {
                // Multiple ranges in one request are not served; they produce 416 instead of a
                // multipart response.
                if (rangeHeader.Ranges.Count > 1)
                {
                    throw new HttpResponseException(HttpStatusCode.RequestedRangeNotSatisfiable);
                }
                else
                {
                    var range = rangeHeader.Ranges.First();
                    // Only a negative start or an end beyond the last byte is rejected with 416. A
                    // start at or beyond the length passes this check and is reset to 0 on the
                    // next line.
                    if (range.From < 0 || range.To > entityLength - 1) throw new HttpResponseException(HttpStatusCode.RequestedRangeNotSatisfiable);
                    contentInfo.From = range.From == null || range.From < 0 || range.From >= entityLength ? 0 : range.From.Value;
                    contentInfo.To = range.To == null || range.To > entityLength - 1 ? entityLength - 1 : range.To.Value;
                    contentInfo.IsPartial = true;
                    contentInfo.Length = entityLength;
                    // Length is computed from the raw header values rather than the clamped From
                    // and To, and becomes the Content-Length sent to the client.
                    if (range.From != null && range.To != null)
                    {
                        contentInfo.Length = range.To.Value - range.From.Value + 1;
                    }
                    else if (range.From != null)
                    {
                        contentInfo.Length = entityLength - range.From.Value;
                    }
                    else if(range.To != null)
                    {
                        contentInfo.Length = range.To.Value + 1;
                    }
                }
            }

            return contentInfo;
        }


        /// <summary>
        /// Always advertises byte ranges and chooses 206 or 200 from IsPartial. Unless PlayOnly is
        /// set, it marks the body as an attachment named after the file and sets the MIME type.
        /// Content-Range is written as From-To over the full file length; for example, bytes
        /// 100-199/1000.
        /// </summary>
        private void SetResponseHeaders(HttpResponseMessage response, ContentInfo contentInfo, long fileLength, string fileName, bool PlayOnly)
        {
            response.Headers.AcceptRanges.Add("bytes");
            response.StatusCode = contentInfo.IsPartial ? HttpStatusCode.PartialContent : HttpStatusCode.OK;
            if (!PlayOnly)
            {
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
                response.Content.Headers.ContentDisposition.FileName = Path.GetFileName(fileName);
                response.Content.Headers.ContentType = new MediaTypeHeaderValue(MIMEAssistant.GetFileTypeDetail(fileName).MIMEType);
            }
            response.Content.Headers.ContentLength = contentInfo.Length;
            if (contentInfo.IsPartial)
            {
                response.Content.Headers.ContentRange = new ContentRangeHeaderValue(contentInfo.From, contentInfo.To, fileLength);
            }
        }

        /// <summary>
        /// The copy buffer is 5 MiB, allocated once per createPartialContent call.
        /// </summary>
        public const int ReadStreamBufferSize = 5 * 1024 * 1024;

        /// <summary>
        /// Copies the inclusive byte span from start to end in chunks of at most
        /// ReadStreamBufferSize. For example, a 12 MiB span starting at 0 is read as 5 MiB, 5 MiB
        /// and then 2 MiB.
        /// </summary>
        private static void createPartialContent(Stream inputStream
                                                , Stream outputStream
                                                , long start, long end)
        {
            int count = 0;
                        
            long totalBytes = end - start + 1;

            long remainingBytes = start;

            byte[] buffer = new byte[ReadStreamBufferSize];

            inputStream.Position = start;
            do
            {
                try
                {
                    if (totalBytes > ReadStreamBufferSize)
                    {
                        count = inputStream.Read(buffer, 0, ReadStreamBufferSize);
                    }
                    else
                    {
                        // The cast to int cannot overflow here, because in this branch totalBytes
                        // is at most ReadStreamBufferSize.
                        count = inputStream.Read(buffer, 0, ((int)totalBytes));
                    }
                    outputStream.Write(buffer, 0, count);
                }
                catch (Exception)
                {
                    // Any read or write exception ends the copy without rethrowing.
                    break;
                }

                // remainingBytes holds the stream position after each read, and totalBytes becomes
                // the count still owed up to end. The loop stops once that position passes end.
                remainingBytes = inputStream.Position;
                totalBytes = end - remainingBytes + 1;
            }
            while (remainingBytes <= end);
        }

        /// <summary>
        /// Accepts one or more files posted as multipart/form-data together with the form fields
        /// gatewayId, optional path and optional references JSON. Each file is staged on disk,
        /// given a destination under the gateway's DestinationPath, renamed if that name already
        /// exists, moved into place and announced through FileUploadEvent.
        /// </summary>
        [Route("upload")]
        public async Task<HttpResponseMessage> PostFormData()
        {
            WebAccessMonitor.NewRequest(Request);
            // Check if the request contains multipart/form-data.
            if (!Request.Content.IsMimeMultipartContent())
            {
                throw new HttpResponseException(HttpStatusCode.UnsupportedMediaType);
            }

            try {
                var referenceDictionary = new Dictionary<string,string>();

                // Multipart parts are first written with generated names into an Uploads folder
                // under the current data folder, which is created on first use.
                var rootPath = Path.Combine(LocalSettingsManager.CurrentDataFolder, "Uploads"); var isExists = System.IO.Directory.Exists(rootPath); if (!isExists) System.IO.Directory.CreateDirectory(rootPath); var provider = new MultipartFormDataStreamProvider(rootPath);

                await Request.Content.ReadAsMultipartAsync(provider);
                // A missing gatewayId field converts to 0 rather than throwing.
                object result = null; int gatewayId = Convert.ToInt32(provider.FormData["gatewayId"]);

                var references = provider.FormData["references"];
                if (references != null)
                {
                    // references is a JSON object of string pairs and is passed to every
                    // GetFolderName call when folder names are derived.
                    referenceDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(references);
                }

                var config = ConfigurationDTOs.GetItemById(gatewayId);

                // Without an explicit path, the destination is DestinationPath followed by one
                // folder per configured group unit. Each folder name comes from GetFolderName,
                // using the current time, the references and the client file name with its quotes
                // removed. With a path, the file goes straight under DestinationPath\path.
                foreach (MultipartFileData file in provider.FileData)
                { var destination = config.DestinationPath; var path = provider.FormData["path"]; if (path == null) { var groupUnits = config.GroupUnits.Select(x => new FolderUnitVM { Model = x }).ToList(); var submissionFileNames = groupUnits.Select(x => x.FolderName = x.GetFolderName(DateTime.Now, referenceDictionary, file.Headers.ContentDisposition.FileName.Replace("\"", string.Empty))).ToList(); submissionFileNames.Insert(0, destination); destination = Path.Combine(submissionFileNames.ToArray()); } else { destination = Path.Combine(destination, path); }
                // Path.GetFileName drops any folders in the client-supplied name. Name collisions
                // append -Copy until the name is free, so a.jpg becomes a-Copy.jpg and then
                // a-Copy-Copy.jpg. The staged file is then moved to its final location.
                var newpath = Path.Combine(destination, Path.GetFileName(file.Headers.ContentDisposition.FileName.Replace("\"", string.Empty))); if (!IsInsideFolder(config.DestinationPath, newpath)) throw new HttpResponseException(HttpStatusCode.BadRequest); var directory = Path.GetDirectoryName(newpath); if (!System.IO.Directory.Exists(directory)) System.IO.Directory.CreateDirectory(directory); var exist = System.IO.File.Exists(newpath); while (exist) { var dir = Path.GetDirectoryName(newpath); var file1 = Path.GetFileNameWithoutExtension(newpath); var ext = Path.GetExtension(newpath); newpath = Path.Combine(dir, file1 + "-Copy" + ext); exist = System.IO.File.Exists(newpath); } System.IO.File.Move(file.LocalFileName, newpath);
                EventService.GetEvent<FileUploadEvent>().Publish(new FileUploadEventPayload() { GatewayId = gatewayId, Path = newpath, Filename = System.IO.Path.GetFileName(newpath) });
                // result is overwritten on each iteration, so only the last file's name and
                // content type are returned, and it stays null when no file part was posted.
                result = new
                {
                    fileName = System.IO.Path.GetFileName(newpath),
                    FileType = file.Headers.ContentType
                };
                }
                return Request.CreateResponse(result);
            }
            catch (System.Exception e)
            {
                return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, e.Message);
            }
        }


        /// <summary>
        /// From and To are inclusive byte offsets into the file. Length is the value sent as
        /// Content-Length, and IsPartial selects the 206 response and the Content-Range header.
        /// </summary>
        public class ContentInfo{
            public long From;
            public long To;
            public bool IsPartial;
            public long Length;
        }

        /// <summary>
        /// Returns a share GUID for a file under the gateway folder, reusing the existing entry
        /// when that path has already been shared. The stored path is the combined, URL-decoded and
        /// containment-checked full path, which getDownloadSharedItem later opens directly.
        /// </summary>
        [Route("SetShareItem")]
        public object PostSetShareItem(ShareItemVM model)
        {
            this.WebAccessMonitor.NewRequest(Request);
            var FOC = FOCs.GetItemById(model.GatewayId);
            if (FOC == null) return BadRequest("Gateway Not Found");
            string filePath = "";
            if (string.IsNullOrEmpty(model.Path))
            {
                filePath = Path.Combine(FOC.DestinationPath , model.Name);
            }
            else
            {
                filePath = Path.Combine(FOC.DestinationPath, model.Path, model.Name);
            }
            
            if (string.IsNullOrEmpty(filePath)) return BadRequest("Invalid File Path");

            // Decoding happens after combining, so the containment check on the next line sees the
            // decoded form of the path.
            filePath = HttpUtility.UrlDecode(filePath);
            if (!IsInsideFolder(FOC.DestinationPath, filePath)) return BadRequest("Invalid File Path");
            SharedItem new_sharedItem = new SharedItem();
            // SingleOrDefault expects at most one entry per path and throws if the collection
            // holds duplicates.
            var result = SharedItems.GetCollection().Where(x => x.Path == filePath).SingleOrDefault();
            if (result != null)
            {
                EventService.GetEvent<FileTransferEvent>().Publish(TransferType.Share);
                return result.GUID;
            };

            new_sharedItem.Path = filePath;
            new_sharedItem.GUID = Guid.NewGuid().ToString();
            new_sharedItem.Name = model.Name;
            string guid = SharedItems.Submit(new_sharedItem).GUID;
            EventService.GetEvent<FileTransferEvent>().Publish(TransferType.Share);
            return guid;
        }

        /// <summary>
        /// Resolves a share GUID to its display name, or returns false when the GUID is unknown.
        /// </summary>
        [Route("RetrieveSharedItem")]
        public object PostRetrieveSharedItem(string guid){
            this.WebAccessMonitor.NewRequest(Request);
            SharedItem isExist = SharedItems.GetCollection().Where(x => x.GUID == guid).SingleOrDefault();
            if(isExist == null)
                return false;
            else
                return new
                {
                    Name = isExist.Name
                };

        }

        /// <summary>
        /// Streams a shared file by GUID with the same range handling as Get, but always as an
        /// attachment and always published as a Download. An unknown GUID returns 400.
        /// </summary>
        [Route("Download/{guid}")]
        public object getDownloadSharedItem(string guid)
        {
            this.WebAccessMonitor.NewRequest(Request);
            var isExist = SharedItems.GetCollection().Where(x => x.GUID == guid).SingleOrDefault();
            if (isExist != null) {
                var entityLength = new FileInfo(isExist.Path).Length;
                var contentInfo = GetContentInfoFromRequest(Request, entityLength);

                using (var inputStream =  new PartialReadFileStream(File.OpenRead(isExist.Path), contentInfo.From, contentInfo.To))
                {
                    var response = new HttpResponseMessage();
                    response.Content = new StreamContent(inputStream);
                    response.Content = new PushStreamContent((outputStream, httpContent, transpContext) =>
                    {
                        using (outputStream)
                        using (var stream = new FileInfo(isExist.Path).OpenRead())
                        {
                            createPartialContent(stream, outputStream, contentInfo.From, contentInfo.To);
                        }
                    }, MIMEAssistant.GetFileTypeDetail(isExist.Path).MIMEType);
                    SetResponseHeaders(response, contentInfo, entityLength, isExist.Path, false);
                    EventService.GetEvent<FileTransferEvent>().Publish(TransferType.Download);
                    return response;
                }
            } else
                return BadRequest("File Not Found");

        }

    }
}
