/*
 * Distinguishes a commission given as an absolute amount from one given as a percentage.
 */
using Grassland.Domain;

namespace Grassland.Enterprise.Applications
{
    public enum CommissionType
    {
        Absolute,
        Percentage
    }
}
