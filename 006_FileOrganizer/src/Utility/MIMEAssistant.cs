using FileOrganizer.WebModels;
using System;
using System.Collections.Generic;
using System.IO;

namespace FileOrganizer.Utility
{
    /// <summary>
    /// The MIME type of a file and its kind (image, video, audio, document, ...) by its extension.
    /// </summary>
    public static class MIMEAssistant
    {
        private static readonly Dictionary<string, Tuple<string, string>> types = new Dictionary<string, Tuple<string, string>>(StringComparer.OrdinalIgnoreCase)
        {
            [".jpg"] = Tuple.Create("Image", "image/jpeg"), [".jpeg"] = Tuple.Create("Image", "image/jpeg"),
            [".png"] = Tuple.Create("Image", "image/png"), [".gif"] = Tuple.Create("Image", "image/gif"),
            [".bmp"] = Tuple.Create("Image", "image/bmp"), [".tif"] = Tuple.Create("Image", "image/tiff"),
            [".tiff"] = Tuple.Create("Image", "image/tiff"),
            [".mp4"] = Tuple.Create("Video", "video/mp4"), [".webm"] = Tuple.Create("Video", "video/webm"),
            [".avi"] = Tuple.Create("Video", "video/x-msvideo"), [".mov"] = Tuple.Create("Video", "video/quicktime"),
            [".mkv"] = Tuple.Create("Video", "video/x-matroska"),
            [".mp3"] = Tuple.Create("Audio", "audio/mpeg"), [".wav"] = Tuple.Create("Audio", "audio/wav"),
            [".ogg"] = Tuple.Create("Audio", "audio/ogg"),
            [".pdf"] = Tuple.Create("Document", "application/pdf"),
            [".doc"] = Tuple.Create("Document", "application/msword"),
            [".docx"] = Tuple.Create("Document", "application/vnd.openxmlformats-officedocument.wordprocessingml.document"),
            [".xls"] = Tuple.Create("Document", "application/vnd.ms-excel"),
            [".xlsx"] = Tuple.Create("Document", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"),
            [".txt"] = Tuple.Create("Text", "text/plain"), [".srt"] = Tuple.Create("Text", "application/x-subrip"),
            [".vtt"] = Tuple.Create("Text", "text/vtt"),
            [".zip"] = Tuple.Create("Archive", "application/zip"),
        };

        public static FileTypeVM GetFileTypeDetail(string fileName)
        {
            var extension = Path.GetExtension(fileName) ?? string.Empty;
            return types.TryGetValue(extension, out var type)
                ? new FileTypeVM { Extension = extension, Type = type.Item1, MIMEType = type.Item2 }
                : new FileTypeVM { Extension = extension, Type = "File", MIMEType = "application/octet-stream" };
        }
    }
}
