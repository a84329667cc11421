/*
 * Holds the request models bound from web API calls. DirectoryRequestVM and ImageRotateRequestVM
 * each identify a gateway and carry an explorer item and a list of paths; the rotation request
 * also carries a degree value.
 */
using System.Collections.Generic;
using FileOrganizer.Applications;

namespace FileOrganizer.WebModels
{
    public class DirectoryRequestVM
    {
        public int GatewayId { get; set; }
        public string GatewayName { get; set; }
        public bool WebAccess { get; set; }
        public bool EnableAccessCode { get; set; }
        public bool PrivateAccess { get; set; }
        public bool EnableUpload { get; set; }
        public ExplorerItemVM ExplorerItem { get; set; }
        public List<string> Paths { get; set; }
    }

    public class ImageRotateRequestVM
    {
        public int GatewayId { get; set; }
        public string GatewayName { get; set; }
        public ExplorerItemVM ExplorerItem { get; set; }
        public List<string> Paths { get; set; }
        public int Degree { get; set; }
    }

    public class ShareItemVM
    {
        public string GUID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Optional folder relative to the gateway's destination; when empty, the controller places
        /// Name directly under that destination.
        /// </summary>
        public string Path { get; set; }
        public int GatewayId { get; set; }
    }
}
