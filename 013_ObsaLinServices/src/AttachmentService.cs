/*
 * Saves and reads attachment files under a fixed folder below the user's personal folder. Both
 * methods build a full path from that root plus the caller's directory and file name. They pass
 * that path through GetPathInside, which resolves it and refuses anything that lands outside the
 * root. Saving creates missing folders and copies the upload in 64 KB chunks.
 */
using System;
using System.IO;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;

namespace ObsaLin.Services
{
    /// <summary>
    /// Attachments are stored under the current user's Personal folder in the Grassland/Attachments
    /// subfolder.
    /// </summary>
    public class AttachmentService : ObsaLinService<Attachment>, IAttachmentStreamService
    {
        [Dependency]
        public IServiceBase<InterestEntity> Interests { get; set; }

        private string attachmentPath = "Grassland" + Path.DirectorySeparatorChar + "Attachments";

        public void SaveAttachment(string directoryPath, string name, Stream fileStream)
        {
            var myDocument = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            var root = Path.GetFullPath(myDocument + Path.DirectorySeparatorChar + attachmentPath + Path.DirectorySeparatorChar);
            // The folder is checked before it is created, so Directory.CreateDirectory never
            // builds folders outside the root. For example, directoryPath "../x" resolves beside
            // Attachments and throws.
            var path = GetPathInside(root, myDocument + Path.DirectorySeparatorChar + attachmentPath + Path.DirectorySeparatorChar +
                       directoryPath);
            var filePath = GetPathInside(root, path + Path.DirectorySeparatorChar + name);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // FileMode.Create replaces any existing file with the same name. A Read that returns 0
            // marks the end of the input stream and ends the copy.
            using (var file = new FileStream(filePath, FileMode.Create))
            {
                var buffer = new byte[65536];
                int bytes = fileStream.Read(buffer, 0, 65536);

                while (bytes > 0)
                {
                    file.Write(buffer, 0, bytes);
                    bytes = fileStream.Read(buffer, 0, 65536);
                }
            }
        }

        public Stream DownloadAttachment(string directoryPath, string name)
        {
            var myDocument = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            var root = Path.GetFullPath(myDocument + Path.DirectorySeparatorChar + attachmentPath + Path.DirectorySeparatorChar);
            var path = myDocument + Path.DirectorySeparatorChar + attachmentPath + Path.DirectorySeparatorChar +
                       directoryPath;
            var filePath = GetPathInside(root, path + Path.DirectorySeparatorChar + name);

            // The stream is returned open, and the caller must dispose it; if the file is missing,
            // the constructor throws.
            var fileStream = new FileStream(filePath, FileMode.Open);

            return fileStream;
        }

        private static string GetPathInside(string root, string candidate)
        {
            var fullPath = Path.GetFullPath(candidate);
            // The root ends with a separator, so the second test admits the root folder itself
            // when the candidate resolves to it without a trailing separator.
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(fullPath + Path.DirectorySeparatorChar, root, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The requested path is outside the attachment folder.");
            }
            return fullPath;
        }
    }
}
