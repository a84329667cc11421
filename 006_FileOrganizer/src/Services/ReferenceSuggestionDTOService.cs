/*
 * Suggests existing folder names for one group unit of a configuration. It builds a path from the
 * folder names of the units before it and lists the folders already under that path. The query
 * must be a ReferenceSuggestionQueryModel: Payload id selects the configuration and QueryType
 * names the unit being typed. At most five names are returned, and any gap in the earlier folder
 * names gives an empty list.
 */
namespace FileOrganizer.Services
{
    using FileOrganizer.Domains;
    using FileOrganizer.Domains.DTO;
    using Grassland.Foundation;
    using Grassland.Foundation.DTO;
    using Grassland.Infrastructure;
    using Grassland.Services;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// This service returns a list of suggestions based on what the user has typed so far.
    /// </summary>
    public partial class ReferenceSuggestionDTOService : IAsyncServiceBase<ReferenceSuggestionDTO>
    {
        /// <summary>
        /// Gets or sets the configuration DTOs.
        /// </summary>
        /// <value>
        /// The configuration DTOs.
        /// </value>
        [Dependency]
        public IServiceBase<ConfigurationDTO> ConfigurationDTOs { get; set; }

        /// <summary>
        /// Queries the service for models specified by the passed in query model.
        /// </summary>
        /// <param name="query">The query model to query by.</param>
        /// <returns>
        /// A lazy loaded result set containing the models defined by the passed in query model.
        /// </returns>
        public IResultSet<ReferenceSuggestionDTO> Query(QueryModel query)
        {
            List<ReferenceSuggestionDTO> suggestions = new List<ReferenceSuggestionDTO>();
            // The cast uses as, so any other QueryModel type gives null, which fails as soon as
            // UserTime is read below.
            var suggestionReference = query as ReferenceSuggestionQueryModel;
            var config = ConfigurationDTOs.GetItem(query.Payload["id"]);
            var groupUnits = config.GroupUnits.Select(x => new FolderUnitVM() { Model = x }).ToList();
            groupUnits.ForEach(x =>
            {
                // Each folder name is computed from the user's time and the typed references. An
                // empty name means that level cannot be resolved yet.
                x.FolderName = x.GetFolderName(suggestionReference.UserTime, suggestionReference.References, string.Empty);
            });

            if (groupUnits.Any())
            {
                // First throws InvalidOperationException when no unit has QueryType as its
                // ReferenceName. index is that unit's position, so Take(index) gives the units
                // before it; for units A, B, C with QueryType naming C, index is 2.
                var index = groupUnits.IndexOf(groupUnits.First(x => x.Model.ReferenceName == query.QueryType));
                // All returns true for an empty sequence, so the first unit always passes and its
                // suggestions come straight from the destination folder.
                if (groupUnits.Take(index).All(x => !string.IsNullOrEmpty(x.FolderName)))
                {
                    var list = groupUnits.Take(index).Select(x => x.FolderName).ToList();
                    list.Insert(0, config.DestinationPath);
                    // For example, destination D with folder names n1 and n2 gives D/n1/n2.
                    var path = System.IO.Path.Combine(list.ToArray());
                    if (System.IO.Directory.Exists(path))
                    {
                        var folders = System.IO.Directory.GetDirectories(path);
                        // Matching is a case-insensitive substring test on folder names. The
                        // results are sorted with the default string comparison and cut to five.
                        var items = folders
                            .Where(x => System.IO.Path.GetFileName(x).ToLowerInvariant().Contains(query.SearchText.ToLowerInvariant()))
                            .Select(x => System.IO.Path.GetFileName(x))
                            .OrderBy(x => x)
                            .Take(5);
                        suggestions = items.Select(x => new ReferenceSuggestionDTO() { Name = x }).ToList();
                    }
                }
            }

            // When the path cannot be built or does not exist, the result set holds an empty list.
            return new ResultSet<ReferenceSuggestionDTO>() { List = suggestions };
        }
    }
}
