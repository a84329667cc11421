/*
 * Serves file metadata. GetItem treats id as a file system path and returns that file's size and
 * last write time. It ignores includes.
 */
namespace FileOrganizer.Services
{
    using System.IO;
    using System.Linq.Expressions;
    using System.ServiceModel;
    using FileOrganizer.Common;
    using FileOrganizer.Domains.DTO;
    using Grassland.Foundation;
    using Grassland.Foundation.DTO;
    using Grassland.Services;
    using Microsoft.Practices.Unity;
    using FileOrganizer.Domains;

    /// <summary>
    /// This class is used to provide file information services. 
    /// </summary>
    public partial class FileInfoDTOService : IServiceBase<FileInfoDTO>
    {
        /// <summary>
        /// Gets the item with the given identifier. Additional data based on the passed in
        /// include paths will be added to the item before returning.
        /// </summary>
        /// <param name="id">The id of the entity to get.</param>
        /// <param name="includes">The navigation properties to include in the item query.</param>
        /// <returns>
        /// A new instance of type T representing the record defined by the passed in id.
        /// </returns>
        public FileInfoDTO GetItem(string id, string[] includes = null)
        {
            // A relative id is resolved against the process's current directory. A missing file
            // surfaces as a FileNotFoundException when Length is read below.
            FileInfo info = new FileInfo(id);
            // Only the length and the last write time are filled; the other DTO members keep their
            // default values.
            return new FileInfoDTO() 
            {
                FileLength = info.Length,
                LastUpdated = info.LastWriteTime,
            };
        }
    }
}
