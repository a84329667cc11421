using System.Collections.Generic;
using System.Linq;

namespace FileOrganizer
{
    /// <summary>
    /// The hub connection ids open under each key (a machine may hold several at once).
    /// </summary>
    public class ConnectionMapping<T>
    {
        public Dictionary<T, HashSet<string>> Connections { get; } = new Dictionary<T, HashSet<string>>();

        public void Add(T key, string connectionId)
        {
            lock (Connections)
            {
                if (!Connections.TryGetValue(key, out var ids))
                {
                    ids = new HashSet<string>();
                    Connections.Add(key, ids);
                }
                ids.Add(connectionId);
            }
        }

        public IEnumerable<string> GetConnections(T key)
        {
            lock (Connections)
            {
                return Connections.TryGetValue(key, out var ids) ? ids.ToList() : new List<string>();
            }
        }

        /// <summary>
        /// A key whose last connection goes is dropped.
        /// </summary>
        public void Remove(T key, string connectionId)
        {
            lock (Connections)
            {
                if (!Connections.TryGetValue(key, out var ids)) return;
                ids.Remove(connectionId);
                if (ids.Count == 0) Connections.Remove(key);
            }
        }
    }
}
