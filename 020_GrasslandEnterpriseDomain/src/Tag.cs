/*
 * Defines a named, described tag linked to many interest entities; the constructor gives each new
 * tag an empty list, so InterestEntities starts non-null.
 */
using Grassland.Domain;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Grassland.Enterprise.Domain
{
    public class Tag : GrasslandStandardEntity
    {
        public Tag()
        {
            this.InterestEntities = new List<InterestEntity>();
        }
        public string Name { get; set; }

        public string Description { get; set; }

        public ICollection<InterestEntity> InterestEntities { get; set; }
    }
}
