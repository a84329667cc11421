using FileOrganizer.Domains.DTO;
using Grassland.Foundation.DTO;
using System;
using System.Collections.Generic;

namespace FileOrganizer.Services
{
    /// <summary>
    /// The rest of IServiceBase: a FileInfoDTO describes the file whose path is the id; files are not
    /// listed, queried, written or deleted through it.
    /// </summary>
    public partial class FileInfoDTOService
    {
        public FileInfoDTO GetItemById(int? id, params string[] includes) => throw new NotSupportedException("A file is named by its path.");

        public IEnumerable<FileInfoDTO> GetCollection(string query = null, params string[] includes) => throw new NotSupportedException("A file is named by its path.");

        public IResultSet<FileInfoDTO> Query(QueryModel query) => throw new NotSupportedException("A file is named by its path.");

        public FileInfoDTO Submit(FileInfoDTO model) => throw new NotSupportedException("File information is read only.");

        public void Delete(FileInfoDTO item) => throw new NotSupportedException("File information is read only.");
    }
}
