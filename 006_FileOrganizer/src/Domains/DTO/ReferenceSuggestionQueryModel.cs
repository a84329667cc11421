/*
 * Extends QueryModel with a user time and a string-to-string map of references.
 */
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using System;
using System.Collections.Generic;

namespace FileOrganizer.Domains.DTO
{
    public class ReferenceSuggestionQueryModel : QueryModel
    {
        public DateTime UserTime { get; set; }
        public Dictionary<string, string> References { get; set; }
    }
}
