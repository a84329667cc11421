/*
 * The direction of a value change, plus or minus, with each member's Display name set to its sign.
 */
using Grassland.Domain;
using System.ComponentModel.DataAnnotations;

namespace Grassland.Enterprise.Applications
{
    public enum ValueChange
    {
        [Display(Name = "+")]
        Plus,
        [Display(Name = "-")]
        Minus,
    }
}
