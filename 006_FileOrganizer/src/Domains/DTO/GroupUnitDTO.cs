/*
 * Holds a reference name, a GroupBy choice and a format string, with no serialization attributes.
 */
using Grassland.Foundation;

namespace FileOrganizer.Domains.DTO
{
    public class GroupUnitDTO : GrasslandEntity
    {
        public string ReferenceName { get; set; }
        public GroupBy GroupBy { get; set; }
        public string Format { get; set; }
    }
}
