using FileOrganizer.Domains.DTO;
using System;
using System.Collections.Generic;

namespace FileOrganizer.Services
{
    /// <summary>
    /// The rest of IAsyncServiceBase: suggestions are folder names found by Query, not stored items.
    /// </summary>
    public partial class ReferenceSuggestionDTOService
    {
        private const string OnlyQuery = "Reference suggestions are found by Query.";

        public ReferenceSuggestionDTO GetItem(string id, params string[] includes) => throw new NotSupportedException(OnlyQuery);
        public ReferenceSuggestionDTO GetItemById(int? id, params string[] includes) => throw new NotSupportedException(OnlyQuery);
        public IEnumerable<ReferenceSuggestionDTO> GetCollection(string query = null, params string[] includes) => throw new NotSupportedException(OnlyQuery);
        public IEnumerable<ReferenceSuggestionDTO> GetAsyncCollection(int startIndex, int size, string query = null, string[] includes = null) => throw new NotSupportedException(OnlyQuery);
        public int GetAsyncCollectionCount(string query = null) => throw new NotSupportedException(OnlyQuery);
        public ReferenceSuggestionDTO Submit(ReferenceSuggestionDTO model) => throw new NotSupportedException(OnlyQuery);
        public void Delete(ReferenceSuggestionDTO item) => throw new NotSupportedException(OnlyQuery);
    }
}
