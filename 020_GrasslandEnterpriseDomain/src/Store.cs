/*
 * Describes a store by name and description; stock transfers use it as their source and
 * destination.
 */
using Grassland.Domain;
using Grassland.Enterprise.Domain.BusinessDomain;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;

namespace Grassland.Enterprise.Domain
{
    public class Store : GrasslandAuditable
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }
}
