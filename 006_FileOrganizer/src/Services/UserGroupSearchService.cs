/*
 * Combines a name search over users and user groups. Only Query does work: it opens its own
 * context and returns at most five users and five groups whose names contain the search text,
 * merged into one list sorted by name.
 */
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FileOrganizer.Services
{
    public class UserGroupSearchService : IAsyncServiceBase<UserGroupSearchItem>
    {
        public UserGroupSearchItem GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public UserGroupSearchItem GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public IResultSet<UserGroupSearchItem> Query(QueryModel query)
        {
            using (var entities = new FileOrganizerContext())
            {
                // Ordering before Take returns the first five matches alphabetically rather than
                // five arbitrary ones. ToList runs the query while the context is still open, and
                // each item keeps its user entity.
                var users = entities.NorrilorUsers.Where(x => x.Username.Contains(query.SearchText)).OrderBy(x => x.Username).Take(5)
                    .Select(x => new UserGroupSearchItem { Name = x.Username, NorrilorUser = x })
                    .ToList();

                // Groups carry IsGroup and their entity, so a caller can tell the two kinds apart
                // in the merged list.
                var groups = entities.UserGroups.Where(x => x.Name.Contains(query.SearchText)).OrderBy(x => x.Name).Take(5)
                    .Select(x => new UserGroupSearchItem { Name = x.Name, IsGroup = true, UserGroup = x })
                    .ToList();

                // Union joins both lists and the final ordering interleaves users and groups by
                // name, so a full result holds up to ten items.
                return new ResultSet<UserGroupSearchItem>
                {
                    List = users.Union(groups).OrderBy(x => x.Name).ToList()
                };
            }
        }

        public UserGroupSearchItem Submit(UserGroupSearchItem model)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<UserGroupSearchItem> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(UserGroupSearchItem item)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<UserGroupSearchItem> GetAsyncCollection(int startIndex, int size, string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public int GetAsyncCollectionCount(string query = null)
        {
            throw new NotImplementedException();
        }
    }
}
