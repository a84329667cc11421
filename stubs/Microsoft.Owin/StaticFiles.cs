// Stand-in for Microsoft.Owin.StaticFiles and Microsoft.Owin.FileSystems: serves files of a folder
// (UseFileServer also serves a folder's default page), typed by a file-extension content-type map.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Owin;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.StaticFiles;
using Microsoft.Owin.StaticFiles.ContentTypes;

namespace Microsoft.Owin.FileSystems
{
    public interface IFileSystem
    {
        /// <summary>The full path of <paramref name="subpath"/>, or null when it leads out of the root.</summary>
        string GetFullPath(string subpath);
    }

    public class PhysicalFileSystem : IFileSystem
    {
        /// <param name="root">A folder, relative to the application's base folder unless rooted; \ or / separate.</param>
        public PhysicalFileSystem(string root)
        {
            var path = root.Replace('\\', Path.DirectorySeparatorChar);
            Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path)).TrimEnd(Path.DirectorySeparatorChar);
        }

        public string Root { get; }

        public string GetFullPath(string subpath)
        {
            var full = Path.GetFullPath(Path.Combine(Root, subpath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar)));
            return full == Root || full.StartsWith(Root + Path.DirectorySeparatorChar) ? full : null;
        }
    }
}

namespace Microsoft.Owin.StaticFiles.ContentTypes
{
    public interface IContentTypeProvider
    {
        bool TryGetContentType(string subpath, out string contentType);
    }

    public class FileExtensionContentTypeProvider : IContentTypeProvider
    {
        public FileExtensionContentTypeProvider()
        {
            // Katana's provider maps hundreds of extensions. This stub maps only the ones below,
            // so a file with any other extension is never served and the request goes on down the
            // pipeline.
            Mappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                [".htm"] = "text/html", [".html"] = "text/html", [".css"] = "text/css",
                [".js"] = "application/javascript", [".json"] = "application/json", [".map"] = "application/json",
                [".txt"] = "text/plain", [".xml"] = "text/xml", [".pdf"] = "application/pdf",
                [".png"] = "image/png", [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".gif"] = "image/gif",
                [".svg"] = "image/svg+xml", [".ico"] = "image/x-icon", [".woff"] = "font/woff", [".woff2"] = "font/woff2",
                [".ttf"] = "font/ttf", [".eot"] = "application/vnd.ms-fontobject", [".zip"] = "application/zip",
                [".mp3"] = "audio/mpeg", [".mp4"] = "video/mp4", [".webm"] = "video/webm", [".manifest"] = "text/cache-manifest",
            };
        }

        public IDictionary<string, string> Mappings { get; }

        public bool TryGetContentType(string subpath, out string contentType)
        {
            contentType = null;
            var extension = Path.GetExtension(subpath);
            return !string.IsNullOrEmpty(extension) && Mappings.TryGetValue(extension, out contentType);
        }
    }
}

namespace Microsoft.Owin.StaticFiles
{
    public class StaticFileOptions
    {
        public IFileSystem FileSystem { get; set; }
        public IContentTypeProvider ContentTypeProvider { get; set; } = new FileExtensionContentTypeProvider();
    }

    public class FileServerOptions
    {
        public IFileSystem FileSystem { get; set; }
        public bool EnableDefaultFiles { get; set; } = true;
        public StaticFileOptions StaticFileOptions { get; } = new StaticFileOptions();
    }
}

namespace Owin
{
    public static class FileServerExtensions
    {
        private static readonly string[] DefaultFiles = { "default.htm", "default.html", "index.htm", "index.html" };

        public static IAppBuilder UseFileServer(this IAppBuilder app, FileServerOptions options)
        {
            var fileSystem = options.FileSystem ?? options.StaticFileOptions.FileSystem ?? new PhysicalFileSystem(".");
            return app.Use((context, next) => ServeAsync(context, next, fileSystem, options.StaticFileOptions.ContentTypeProvider, options.EnableDefaultFiles));
        }

        public static IAppBuilder UseStaticFiles(this IAppBuilder app, StaticFileOptions options)
        {
            var fileSystem = options.FileSystem ?? new PhysicalFileSystem(".");
            return app.Use((context, next) => ServeAsync(context, next, fileSystem, options.ContentTypeProvider, false));
        }

        /// <summary>GET/HEAD of a file with a known content type; anything else goes on down the pipeline.</summary>
        private static async Task ServeAsync(IOwinContext context, Func<Task> next, IFileSystem fileSystem, IContentTypeProvider types, bool defaultFiles)
        {
            var method = context.Request.Method;
            var path = context.Request.Path.Value ?? "/";
            var full = method == "GET" || method == "HEAD" ? fileSystem.GetFullPath(path) : null;
            if (full != null && defaultFiles && Directory.Exists(full))
            {
                if (!path.EndsWith("/"))
                {
                    context.Response.StatusCode = 301;
                    context.Response.AppendHeader("Location", path + "/" + (context.Request.Uri.Query));
                    return;
                }
                full = DefaultFiles.Select(name => Path.Combine(full, name)).FirstOrDefault(File.Exists);
            }
            if (full == null || !File.Exists(full) || !types.TryGetContentType(full, out var contentType))
            {
                await next();
                return;
            }

            // Katana's static file middleware also sends ETag and Last-Modified, answers
            // conditional requests with 304 and serves Range requests. This stub always writes the
            // whole file with 200 and none of those headers.
            using (var file = File.OpenRead(full))
            {
                context.Response.ContentType = contentType;
                context.Response.ContentLength = file.Length;
                if (method == "GET") await file.CopyToAsync(context.Response.Body);
            }
        }
    }
}
