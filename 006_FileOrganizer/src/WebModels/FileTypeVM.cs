/*
 * Describes a file's type by its extension, a type label and its MIME type.
 */
using FileOrganizer.Domains.DTO;
using System;
using System.ComponentModel.DataAnnotations;

namespace FileOrganizer.WebModels
{
    public class FileTypeVM
    {
        public string Extension { get; set; }
        public string Type { get; set; }
        public string MIMEType { get; set; }
    }
}
