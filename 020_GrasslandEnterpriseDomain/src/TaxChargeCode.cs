/*
 * Declares a tax charge code class that has no members, state or behaviour.
 */
using Grassland.Declarative;
using Grassland.Domain;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Grassland.Enterprise.Domain.BusinessDomain;

namespace Grassland.Enterprise.Domain
{
    public class TaxChargeCode
    {
    }
}
