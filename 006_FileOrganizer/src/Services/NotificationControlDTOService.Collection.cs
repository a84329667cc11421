using FileOrganizer.Domains.DTO;
using Grassland.Foundation.DTO;
using System;
using System.Collections.Generic;

namespace FileOrganizer.Services
{
    /// <summary>
    /// The rest of IServiceBase: a NotificationControlDTO is the notification setting of one gateway,
    /// read by its id and saved by Submit; it is not listed, queried or deleted on its own.
    /// </summary>
    public partial class NotificationControlDTOService
    {
        public NotificationControlDTO GetItemById(int? id, params string[] includes) => GetItem(id?.ToString(), includes);

        public IEnumerable<NotificationControlDTO> GetCollection(string query = null, params string[] includes) =>
            throw new NotSupportedException("A notification setting is read per gateway.");

        public IResultSet<NotificationControlDTO> Query(QueryModel query) => throw new NotSupportedException("A notification setting is read per gateway.");

        public void Delete(NotificationControlDTO item) => throw new NotSupportedException("A notification setting goes with its gateway.");
    }
}
