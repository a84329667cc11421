/*
 * Declares an empty FileDownloadClient class with no members or behaviour.
 */
using Grassland;

namespace FileOrganizer
{
    public class FileDownloadClient
    {
    }
}
