/*
 * Defines two tax charge kinds, Collected and Paid.
 */
namespace Grassland.Enterprise.Domain.DTO
{
    public enum TaxChargeType
    {
        /// <summary>
        /// Collected is 0, so it is the default value.
        /// </summary>
        Collected,

        Paid
    }
}
