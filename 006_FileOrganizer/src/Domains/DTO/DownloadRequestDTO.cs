/*
 * Request data bound from the query string by the document endpoint, which combines the
 * destination folder of GatewayId with Path to find the file.
 */
namespace FileOrganizer.Domains.DTO
{
    /// <summary>
    /// A file of a gateway asked for over the web: Path is relative to the gateway's folder; a
    /// non-zero Width asks for an image thumbnail of that width.
    /// </summary>
    public class DownloadRequestDTO
    {
        public int GatewayId { get; set; }
        public string Path { get; set; }
        public bool Download { get; set; }
        public bool PlayOnly { get; set; }
        public int Width { get; set; }
    }
}
