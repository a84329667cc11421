/*
 * A payment term entity with a name and a multi-line description.
 */
using System.ComponentModel.DataAnnotations;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
    public class PaymentTerm : GrasslandStandardEntity
    {
        public string Name { get; set; }

        [DataType(DataType.MultilineText)]
        public string Description { get; set; }
    }
}
