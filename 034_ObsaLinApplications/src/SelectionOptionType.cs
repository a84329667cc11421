/*
 * Four kinds of selection option: discount, category, option and sales person.
 */
namespace ObsaLin.Applications
{
    public enum SelectionOptionType
    {
        Discount,
        Category,
        Option,
        SalesPerson
    }
}
