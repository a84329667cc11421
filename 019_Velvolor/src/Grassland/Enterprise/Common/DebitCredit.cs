/*
 * Two-valued side of an accounting entry: debit or credit.
 */
namespace Grassland.Enterprise.Common
{
    public enum DebitCredit
    {
        Debit, Credit
    }
}
