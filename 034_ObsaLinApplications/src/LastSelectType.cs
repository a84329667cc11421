/*
 * Which was last selected: the cart, an item, or neither.
 */
namespace ObsaLin.Applications
{
    public enum LastSelectType
    {
        Cart,
        Item,
        None
    }
}
