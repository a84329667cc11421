/*
 * States for item selection, search and quantity entry, payment, order point choice, switching and
 * closing, and cash drawer unlock.
 */
namespace ObsaLin.Applications
{
    public enum SmartMovState
    {
         ItemSelection,
        ItemInputReady,
        ItemSearchInput,
        ItemSearchResult,
        ItemQuantityInput,
        Pay,
        OrderPointSelection,
        CashDrawerUnlock,
        OrderPointSwitch,
        OrderPointCloseSelection,
    }
}
